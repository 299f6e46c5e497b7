/*
 * Pushes the edge-effect settings and per-seed data to global shader properties, which any shader
 * can read without a per-material assignment. UpdateGlobalShaderValues writes the edge values,
 * fills four fixed-length arrays from the Seeds objects and their SeedItem components, and uploads
 * them with the number of real seeds. It runs at Start and, in the editor, every frame, so
 * inspector edits show up live.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Random = System.Random;

[ExecuteAlways]
public class ShaderManager : MonoBehaviour
{
    public GameObject[]  Seeds;
    
    public bool EnableEdge = true;
    public Color EdgeColor = Color.white;
    public float EdgeWidth = 0.1f;
    public float EdgeNoiseWidth = 0.1f;
    public float EdgeNoiseScale = 1f;
    public float EdgeNoiseSpeed = 0.5f;
    [Range(0,1)]
    public float EdgeFeather;
    public float FeatherTighten;
    
    // Shader Properties

    private int seedCount = 0;
    /// <summary>
    /// The seed arrays always hold this many entries, the longest array a Unity shader takes.
    /// </summary>
    const int MAX_SEEDS = 1023;
    /// <summary>
    /// Property IDs are looked up once per instance, so the per-frame upload skips the name lookup.
    /// </summary>
    private int seedOutlineColorsID = Shader.PropertyToID("_SeedOutlineColors");
    private int seedRadiiID = Shader.PropertyToID("_SeedRadii");
    private int seedCountID = Shader.PropertyToID("_SeedCount");
    private int seedPositionsID = Shader.PropertyToID("_SeedPositions");
    private int seedSeasonsID = Shader.PropertyToID("_SeedSeasons");
    
    private Vector4[] seedPositions;
    private float[] seedSeasons;
    private float[] seedRadii;
    private Vector4[] seedOutlineColors;
    
    private int enableEdgeID = Shader.PropertyToID("_EnableEdge");
    private int edgeColorID = Shader.PropertyToID("_EdgeColor");
    private int edgeWidthID = Shader.PropertyToID("_EdgeWidth");
    private int edgeNoiseWidthID = Shader.PropertyToID("_EdgeNoiseWidth");
    private int edgeNoiseScaleID = Shader.PropertyToID("_EdgeNoiseScale");
    private int edgeNoiseSpeedID = Shader.PropertyToID("_EdgeNoiseSpeed");
    private int edgeFeatherID = Shader.PropertyToID("_EdgeFeather");
    private int featherTightenID = Shader.PropertyToID("_FeatherTighten");

    void Start()
    {
        UpdateGlobalShaderValues();
    }


    // Update is called once per frame
    void Update()
    {
        // Application.isEditor is also true in editor play mode, so only builds skip the per-frame
        // update.
        if (Application.isEditor)
        {
            UpdateGlobalShaderValues();
        }
    }
    
    void UpdateGlobalShaderValues()
    {
        // Convert.ToInt16 turns true into 1 and false into 0.
        Shader.SetGlobalInt(enableEdgeID, Convert.ToInt16(EnableEdge));
        Shader.SetGlobalVector(edgeColorID, EdgeColor);
        Shader.SetGlobalFloat(edgeWidthID, EdgeWidth);
        Shader.SetGlobalFloat(edgeNoiseWidthID, EdgeNoiseWidth);
        Shader.SetGlobalFloat(edgeNoiseScaleID, EdgeNoiseScale);
        Shader.SetGlobalFloat(edgeNoiseSpeedID, EdgeNoiseSpeed);
        Shader.SetGlobalFloat(edgeFeatherID, EdgeFeather);
        Shader.SetGlobalFloat(featherTightenID, FeatherTighten);
        
        // Example: with 1500 seeds, only the first 1023 are uploaded.
        seedCount = Mathf.Min(Seeds.Length, MAX_SEEDS);
        // The arrays are allocated fresh on each call, so every entry after seedCount is zero.
        seedPositions = new Vector4[MAX_SEEDS];
        seedSeasons = new float[MAX_SEEDS];
        seedRadii = new float[MAX_SEEDS];
        seedOutlineColors = new Vector4[MAX_SEEDS];

        for (var i = 0; i < seedCount; i++)
        {
            var seed = Seeds[i];
            // Every entry in Seeds up to the cap must be non-null and carry a SeedItem, otherwise
            // this throws.
            var seedItem = seed.GetComponent<SeedItem>();
            
            // The Vector3 position converts to a Vector4 with w set to 0.
            seedPositions[i] = seed.transform.position;
            seedRadii[i] = seedItem.Radius;
            // The season is cast to int and stored as a float value, because it goes up in a float
            // array.
            seedSeasons[i] = (int)seedItem.SeedSeason;
            seedOutlineColors[i] = seedItem.EdgeColor;
        }
      
        // Unity fixes a global array's length at its first upload, so the arrays go up at their
        // full length from the first call, and seeds added later still fit.
        Shader.SetGlobalFloatArray(seedRadiiID, seedRadii);
        Shader.SetGlobalInt(seedCountID, seedCount);
        Shader.SetGlobalVectorArray(seedPositionsID, seedPositions);
        Shader.SetGlobalFloatArray(seedSeasonsID, seedSeasons);
        Shader.SetGlobalVectorArray(seedOutlineColorsID, seedOutlineColors);

    }
}
