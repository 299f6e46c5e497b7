/*
 * Opens a vine barrier while an object tagged Torch is inside its trigger: Open ramps between 0
 * and 1 at OpenSpeed per second, the child vines shrink as it rises, and two box colliders narrow
 * apart. Frames where Open barely changed skip the work. Leaf particles play both when the torch
 * enters and when it leaves.
 */
using UnityEngine;

public class VineWall : MonoBehaviour
{
    [Header("Animation"), Range(0, 1)]
    public float Open;
    public float OpenSpeed = 1;
    public BoxCollider BarrierLeft, BarrierRight;

    [Header("Particles")]
    public ParticleSystem[] LeafParticles;
    
    [Header("Layer")]
    public Vector3 RandomPosition = Vector3.zero;
    
    float openCached;
    VineGrow[] vineGrows;
    bool playerInProximity;

    private void Awake()
    {
        SetupVineComponents();
    }

    private void SetupVineComponents()
    {
        // Expects a child named vines whose children each carry VineGrow and BezierCurve.
        Transform vines = transform.Find("vines");

        vineGrows = new VineGrow[vines.childCount];

        for (int i = 0; i < vines.childCount; i++)
        {
            vineGrows[i] = vines.GetChild(i).GetComponent<VineGrow>();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        RandomizeVines();
    }
    
    void RandomizeVines()
    {
        Transform vines = transform.Find("vines");

        for (int i = 0; i < vines.childCount; i++)
        {
            // Shifts each vine's Mid2 point by up to ±RandomPosition on each axis.
            vines.GetChild(i).GetComponent<BezierCurve>().Mid2 += new Vector3(
                Random.Range(-RandomPosition.x, RandomPosition.x),
                Random.Range(-RandomPosition.y, RandomPosition.y),
                Random.Range(-RandomPosition.z, RandomPosition.z)
                );
        }
    }

    // Update is called once per frame
    void Update()
    {
        HandleProximity();

        // Changes under 0.001 since the last applied value are ignored; because Open is clamped,
        // nothing is redone at fully open or closed.
        if (Mathf.Abs(Open - openCached) < 0.001f)
            return;

        openCached = Open;
        AnimateVines();
        AnimateBarriers();
    }

    void HandleProximity()
    {
        // With OpenSpeed 1, going from closed to open takes one second.
        if (playerInProximity)
            Open += OpenSpeed * Time.deltaTime;
        else
            Open -= OpenSpeed * Time.deltaTime;

        Open = Mathf.Clamp01(Open);
    }

    void AnimateVines()
    {        
        // Growth is 1 - Open, so Open 0.25 gives 0.75.
        float growVal = Mathf.Lerp(1f, 0, Open);

        for (int i = 0; i < vineGrows.Length; i++)
        {
            vineGrows[i].Growth = growVal;
        }
    }

    void AnimateBarriers()
    {
        // Sliding barriers 
        const float closedWidth = 2;
        const float multi = 1.5f;

        // Scaling by 1.5 clears the colliders at Open 0.67, before the vines finish shrinking.
        // Example: Open 0.4 gives 0.6, width 0.8 and centres ±0.6, so in local space each box
        // keeps its outer edge at ±1 while its inner edge moves outward.
        float functionalOpen = Mathf.Clamp01(Open * multi);

        Vector3 size = BarrierRight.size;

        size.x = Mathf.Lerp(closedWidth, 0, functionalOpen);

        Vector3 centreRight = BarrierRight.center;
        Vector3 centreLeft = BarrierLeft.center;

        centreRight.x = Mathf.Lerp(0, closedWidth / 2, functionalOpen);
        centreLeft.x = Mathf.Lerp(0, -closedWidth / 2, functionalOpen);

        BarrierRight.size = size;
        BarrierRight.center = centreRight;

        // The left box reuses the right box's size, including its y and z.
        BarrierLeft.size = size;
        BarrierLeft.center = centreLeft;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Torch"))
        {
            playerInProximity = true;

            for (int i = 0; i < LeafParticles.Length; i++)
            {
                LeafParticles[i].Play();
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Torch"))
        {
            playerInProximity = false;

            for (int i = 0; i < LeafParticles.Length; i++)
            {
                LeafParticles[i].Play();
            }
        }
    }
}
