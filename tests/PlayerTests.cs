/*
 * Tests the player controller, its pickups and the animator link. Each test starts with a 10 by 10
 * floor whose top is at y = 0, a player standing at y = 1, and a follow camera at rotation 0. Box,
 * Run and Near are shared with CameraTests. Run holds the given keys for a number of 1/60 s frames
 * and then releases them, so nothing stays pressed into the next call.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    /// <summary>
    /// Counts the OnPlayerControllerHit messages that reach the object it is on.
    /// </summary>
    class HitLog : MonoBehaviour { public int Hits; void OnPlayerControllerHit(ControllerColliderHit h) => Hits++; }

    readonly GameObject player;
    readonly PlayerController pc;
    readonly CameraFollow cam;

    public PlayerTests()
    {
        Box(new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
        var c = new GameObject("Camera") { tag = "MainCamera" };
        c.AddComponent<Camera>();
        cam = c.AddComponent<CameraFollow>();
        player = new GameObject("Player") { tag = "Player" };
        player.transform.position = Vector3.up;
        player.AddComponent<CharacterController>();
        pc = player.AddComponent<PlayerController>();
        player.AddComponent<Animator>();
        player.AddComponent<PlayerAnimator>();
        cam.Target = player;
        cam.RotationAngle = 0;
    }

    internal static GameObject Box(Vector3 at, Vector3 size)
    {
        var g = new GameObject("Box");
        g.transform.position = at;
        g.AddComponent<BoxCollider>().size = size;
        return g;
    }

    internal static void Run(int frames, params KeyCode[] keys)
    {
        foreach (var k in keys) Input.SetKey(k, true);
        for (int i = 0; i < frames; i++) Engine.RunFrame(1 / 60f);
        foreach (var k in keys) Input.SetKey(k, false);
    }

    Vector3 At => player.transform.position;

    internal static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} vs {actual}");

    PickupItem Item(float z)
    {
        // The pickup point is 0.8 ahead of the player. The reach is 1, checked 0.5 below with
        // radius 0.3, and the item is a half-unit box resting on the floor at the given z.
        pc.PickupPoint = new GameObject("PickupPoint").transform;
        pc.PickupPoint.SetParent(player.transform, false);
        pc.PickupPoint.localPosition = new Vector3(0, 0, 0.8f);
        pc.PickupDistance = 1;
        pc.PickupHeight = -0.5f;
        pc.PickupRadius = 0.3f;
        return Box(new Vector3(0, 0.25f, z), Vector3.one * 0.5f).AddComponent<PickupItem>();
    }

    [Theory]
    [InlineData("WS", 0, 0, 1)]
    [InlineData("AD", 0, -1, 0)]
    [InlineData("WD", 0, 0.7071f, 0.7071f)]
    [InlineData("W", 90, -1, 0)]
    public void KeysWalkAtMoveSpeedTurnedByTheCamera(string keys, float rotation, float x, float z)
    {
        cam.RotationAngle = rotation;
        // 30 frames are 0.5 s and the expected travel is one unit, at 0.7071 per axis on a
        // diagonal. With the camera at rotation 90, W heads to -x.
        Run(30, keys.Select(k => Enum.Parse<KeyCode>(k.ToString())).ToArray());
        var way = new Vector3(x, 0, z);
        Near(Vector3.up + way, At);
        Near(way, player.transform.forward);
    }

    [Theory]
    [InlineData(412, 0)]
    [InlineData(460, 1)]
    public void LeftButtonWalksTowardTheCursorOutsideDeadZone(float mouseX, float moved)
    {
        // The camera looks straight down, so the cursor's x on screen maps to world x. 412 is
        // expected to fall inside the dead zone and 460 outside it.
        cam.HeightAngle = 90;
        Input.mousePosition = new Vector3(mouseX, 300, 0);
        Input.SetMouseButton(0, true);
        Run(30);
        Near(new Vector3(moved, 1, 0), At);
        Assert.Equal(moved > 0 ? ControllerState.Move : ControllerState.Idle, pc.PlayerState);
    }

    [Fact]
    public void GravityBringsItDownOntoTheFloor()
    {
        player.transform.position = new Vector3(0, 3, 0);
        Run(60);
        Near(Vector3.up, At);
    }

    [Fact]
    public void StopsAtALedge()
    {
        Run(180, KeyCode.W);
        // The floor ends at z = 5. The player must stop between 4.8 and 5 and stay at height 1
        // instead of walking off.
        Assert.InRange(At.z, 4.8f, 5);
        Assert.Equal(1, At.y, 3);
    }

    [Fact]
    public void AWallStopsItAndHearsTheHit()
    {
        var wall = Box(new Vector3(0, 1, 3), new Vector3(4, 2, 1)).AddComponent<HitLog>();
        Run(120, KeyCode.W);
        // The wall's near face is at z = 2.5. The player is expected to stop with its centre at z
        // = 2, half a unit short of it.
        Assert.Equal(2, At.z, 3);
        Assert.True(wall.Hits > 0);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SpaceOrRightButtonPicksUpAndTheNextPressDrops(bool button)
    {
        var item = Item(1).transform;
        void Press()
        {
            Input.SetMouseButton(1, button);
            // Each press lasts two frames, then the key or button is let go, so the next press is
            // a new one.
            Run(2, button ? new KeyCode[0] : new[] { KeyCode.Space });
            Input.SetMouseButton(1, false);
        }
        Press();
        Assert.Equal(pc.PickupPoint, item.parent);
        Run(30, KeyCode.W);
        Near(pc.PickupPoint.position, item.position);
        var dropped = item.position;
        Press();
        Run(30, KeyCode.S);
        Assert.Null(item.parent);
        // After the drop the item has no parent and stays where it was, even while the player
        // walks back.
        Near(dropped, item.position);
    }

    [Theory]
    [InlineData(-1, true)]
    [InlineData(1, false)]
    public void PicksOnlyAnItemInTheSphereAhead(float z, bool taken)
    {
        var item = Item(z);
        // Turned 180°, the player's "ahead" is -z, so only the item at z = -1 is in reach.
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Run(1, KeyCode.Space);
        Assert.Equal(taken, item.transform.parent == pc.PickupPoint);
    }

    [Fact]
    public void PickupTimeHoldsOtherInputBack()
    {
        pc.PickupTime = 0.5f;
        // PickupTime 0.5 s spans all 30 frames, so W is ignored for the whole time: the state
        // stays Pickup and the player does not move.
        Run(30, KeyCode.Space, KeyCode.W);
        Assert.Equal(ControllerState.Pickup, pc.PlayerState);
        Near(Vector3.up, At);
        Run(3, KeyCode.W);
        Assert.Equal(ControllerState.Move, pc.PlayerState);
    }

    [Theory]
    [InlineData("_", 1)]
    [InlineData("W", 2)]
    [InlineData(" ", 3)]
    [InlineData(" _ ", 4)]
    public void TheAnimatorShowsTheState(string frames, int animation)
    {
        Item(1);
        // '_' is a frame with no input, 'W' holds W and ' ' presses Space. " _ " picks up and then
        // drops.
        foreach (var f in frames) Run(1, f == 'W' ? new[] { KeyCode.W } : f == ' ' ? new[] { KeyCode.Space } : new KeyCode[0]);
        Assert.Equal((ControllerState)(animation - 1), pc.PlayerState);
        // The animation integer is the state's numeric value plus one, for example Idle, value 0,
        // gives 1.
        Assert.Equal(animation, player.GetComponent<Animator>().GetInteger(Animator.StringToHash("animation")));
    }
}
