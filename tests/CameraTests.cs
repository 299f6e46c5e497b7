/*
 * Tests for the camera rig. The follow camera places itself from a target, a height angle, a
 * rotation angle and a zoom; focus zones override those goals while the player is inside; and a
 * blob shadow drops onto the surface below. The constructor makes a target at (1, 0, 2) and a
 * MainCamera-tagged follow camera. Run, Near and Box come from PlayerTests, so each frame here
 * lasts 1/60 s.
 */
using UnityEngine;
using Xunit;
using static PlayerTests;

public class CameraTests : SceneTest
{
    readonly GameObject target;
    readonly CameraFollow follow;

    public CameraTests()
    {
        target = new GameObject("Target");
        target.transform.position = new Vector3(1, 0, 2);
        var c = new GameObject("Camera") { tag = "MainCamera" };
        c.AddComponent<Camera>();
        follow = c.AddComponent<CameraFollow>();
        follow.Target = target;
    }

    Transform Cam => follow.transform;
    float Size => follow.GetComponent<Camera>().orthographicSize;

    [Fact]
    public void SnapsToItsTargetInEditMode()
    {
        Application.isPlaying = false;
        follow.HeightAngle = 30;
        follow.RotationAngle = 90;
        follow.Zoom = 7;
        Run(1);
        Near(new Vector3(-0.866f, -0.5f, 0), Cam.forward);
        // The camera sits 20 units back along its view. Height 30 gives a forward of -(cos 30, sin
        // 30, 0), so the position is (1 + 17.32, 10, 2).
        Near(new Vector3(18.32f, 10, 2), Cam.position);
        Assert.Equal(7, Size);
    }

    [Fact]
    public void EasesTowardItsTargetInPlay()
    {
        Run(1);
        var start = Cam.position;
        // The defaults of 45° height and 45° rotation at distance 20 give an offset of (10,
        // 14.142, -10) from the target at (1, 0, 2).
        Near(new Vector3(11, 14.142f, -8), start);
        target.transform.position += Vector3.right * 5;
        Run(1);
        // After one frame the camera must have moved but not yet covered the 5 units, which shows
        // easing rather than snapping.
        Assert.InRange(Cam.position.x - start.x, 0.01f, 4.9f);
        Run(120);
        Near(start + Vector3.right * 5, Cam.position);
    }

    [Fact]
    public void SettersChangeTheGoalsAndSetToDefaultsRestoresThoseOfStart()
    {
        Application.isPlaying = false;
        Run(1);
        var home = Cam.position;
        follow.SetTarget(new GameObject("Other"));
        follow.SetHeight(60);
        follow.SetRotation(0);
        follow.SetZoom(3);
        Run(1);
        // The new target is at the origin. Height 60 with rotation 0 puts the camera at (0, 20 sin
        // 60, -20 cos 60).
        Near(new Vector3(0, 17.32f, -10), Cam.position);
        Assert.Equal(3, Size);
        follow.SetToDefaults();
        Run(1);
        Near(home, Cam.position);
        Assert.Equal(5, Size);
    }

    [Fact]
    public void TurnsTheShortWayRound()
    {
        follow.RotationAngle = 350;
        Run(1);
        follow.SetRotation(10);
        Run(1);
        // forward.x is about ±0.123 at 350° and 10°. Staying within ±0.13 shows the turn passed
        // through 0°, not the long way through 180°.
        Assert.InRange(Cam.forward.x, -0.13f, 0.13f);
    }

    [Theory]
    [InlineData("Player", true, false, true, false)]
    [InlineData("Player", false, true, false, true)]
    [InlineData("Untagged", true, true, true, true)]
    public void AFocusZoneSetsWhatItsFlagsSayWhileThePlayerIsInside(string tag, bool t, bool h, bool r, bool z)
    {
        var zone = new GameObject("Zone");
        zone.transform.position = new Vector3(10, 0, 0);
        zone.SetActive(false);
        var f = zone.AddComponent<CameraFocusZone>();
        f.Size = new Vector2(4, 4);
        f.Target = new Vector3(0, 0, 3);
        (f.ChangeTarget, f.ChangeHeight, f.ChangeRotation, f.ChangeZoom) = (t, h, r, z);
        (f.HeightAngle, f.RotationAngle, f.Zoom) = (10, 20, 2);
        zone.SetActive(true);
        var player = new GameObject("Player") { tag = tag };
        player.AddComponent<CharacterController>();
        Run(1);
        // The zone centred at x = 10 with size 4 spans 8 to 12, so x = 11.5 is inside.
        player.transform.position = new Vector3(11.5f, 1, 0);
        Run(1);
        bool on = tag == "Player";
        // The zone's Target is local, so (0, 0, 3) becomes (10, 0, 3) in the world. A player
        // without the Player tag never triggers the zone.
        Assert.Equal(on && t ? new Vector3(10, 0, 3) : target.transform.position, follow.Target.transform.position);
        Assert.Equal((on && h ? 10 : 45, on && r ? 20 : 45, on && z ? 2 : 5), (follow.HeightAngle, follow.RotationAngle, follow.Zoom));
        player.transform.position = Vector3.zero;
        Run(1);
        // Leaving the zone must restore the original target and the start values 45, 45 and 5,
        // whatever the flags were.
        Assert.Equal((target, 45f, 45f, 5f), (follow.Target, follow.HeightAngle, follow.RotationAngle, follow.Zoom));
    }

    [Theory]
    [InlineData(0, 0.1f)]
    [InlineData(3, 0.6f)]
    [InlineData(20, 2)]
    public void TheShadowLiesOnTheNearestSurfaceBelow(float x, float y)
    {
        // A small box with its top at 0.5 near x = 3 stands on a 10-wide floor with its top at 0.
        Box(new Vector3(3, 0.25f, 0), new Vector3(1, 0.5f, 1));
        Box(new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
        var parent = new GameObject("Player");
        parent.transform.position = new Vector3(0, 2, 0);
        var blob = new GameObject("BlobShadow");
        blob.transform.SetParent(parent.transform, false);
        var plane = new GameObject("ShadowPlane");
        plane.transform.SetParent(blob.transform, false);
        blob.AddComponent<BlobShadow>().ShadowPlane = plane;
        Run(1);
        parent.transform.position = new Vector3(x, 2, 0);
        Run(1);
        // The shadow is expected 0.1 above the surface below: 0.1 over the floor, 0.6 over the
        // box. At x = 20 there is no floor, so it stays at the parent's height of 2.
        Near(new Vector3(x, y, 0), plane.transform.position);
    }
}
