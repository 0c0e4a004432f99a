/*
 * Keeps one cubic chunk of a voxel terrain: a grid of density values with a colour per cell,
 * together with the meshes built from that grid and the collider that uses them. The voxels come
 * from a file on disk, from a Resources asset, or from a density delegate that Go samples either
 * on a worker thread or inline. A mesh build runs MarchingCubes or DualContour, threaded or
 * inline, and always ends in BuildMeshCallback, which maps the vertices into the block's local
 * space, shows the active level and refreshes the collider. DIRTY and SAVE are the state the
 * methods share: sculpting and loading set them, LateUpdate rebuilds while DIRTY is set, and Save
 * writes while SAVE is set. Update picks a level of detail from the squared camera distance and
 * pages the block out or back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Drareria;

[Serializable]
public class VoxelBlock : MonoBehaviour
{
    /// <summary>
    /// Adjacent blocks. AddNeighbor and RemoveNeighbor keep the list free of duplicates and of this
    /// block, and UnloadMe tells every entry to drop this block.
    /// </summary>
    [SerializeField, HideInInspector]
    public List<VoxelBlock> neighbors;

    /// <summary>
    /// ColliderUpdateRate is the base delay used to spread collider refreshes between one and two
    /// times its value.
    /// </summary>
    public float ColliderUpdateRate = 0.3f;
    /// <summary>
    /// Update counts this down each frame. It is set after a collider assignment, to 1000 for
    /// blocks built without a collider, and to -1 after a large sculpt.
    /// </summary>
    float ColliderUpdateTimer = -1;

    public bool RealTimeSculpting = true;
    public bool EnableLOD = true;
    [NonSerialized]
    public int LODLevels = 2;
    /// <summary>
    /// Four level distances. SetParameters copies the parent's values over the first slots and
    /// squares every slot, so CalculateLOD can compare them with a squared camera distance.
    /// </summary>
    float[] LODDistance = new float[] { 32, 90, 208, 512 };
    /// <summary>
    /// SetParameters replaces this with a squared distance, compared in Update against the squared
    /// distance to the camera.
    /// </summary>
    float unloadDistance = 512;
    public bool GenerateTangents = false;

    [SerializeField]
    bool useDualContour;
    [SerializeField]
    public bool AmbientOcc;  
    [SerializeField, HideInInspector]
    VoxelCellData myData;
    public bool CAN_MAKE_ASSETS = true;
    /// <summary>
    /// Index into meshLODs of the level shown now. A value of -1 marks a block that UnloadMe has
    /// paged out.
    /// </summary>
    int ActiveLOD;
    [SerializeField]
    int GutterSize;

    public bool UseMultiThread = true;
    [SerializeField]
    public bool RunTimePaging = true;

    /// <summary>
    /// Seconds until the next paging and level check in Update.
    /// </summary>
    float LODTimer = 1f;

    public bool PAINT_COLORS = false;
    /// <summary>
    /// The scene name and the GameObject name are joined, dots and commas are stripped, and ".vox"
    /// is added; the result is cached after the first read. For example, scene "Main" and object
    /// "Chunk 1.0,2.0" give "MainChunk 1020.vox". Apart from the extension, the name is the same
    /// one GetAssetName builds.
    /// </summary>
    string FileName{
        get
        {
            if (_fileName == null)
            {
                _fileName = SceneManager.GetActiveScene().name + gameObject.name;

                _fileName = _fileName.Replace(".", string.Empty);
                _fileName = _fileName.Replace(",", string.Empty);
                _fileName += ".vox";
            }

            return _fileName;
        }
    }

    Vector3 myWorldPosition;
    Vector3 _camPosition;

    string _fileName;
    MeshFilter _myMF;
    /// <summary>
    /// Looked up on the first read and cached. Awake adds the component when it is absent.
    /// </summary>
    MeshFilter myMF
    {
        get
        {
            if (_myMF == null && gameObject != null)
            {
                _myMF = GetComponent<MeshFilter>();
            }
            return _myMF;
        }
    }
    MeshCollider _myMC;
    MeshCollider myMC
    {
        get
        {
            if (_myMC == null && gameObject != null)
            {
                _myMC = GetComponent<MeshCollider>();
            }
            return _myMC;
        }
    }
    /// <summary>
    /// One mesh per level of detail, indexed by level. Only the active level and level 0 are used
    /// by the filter and the collider.
    /// </summary>
    Mesh[] meshLODs;

    /// <summary>
    /// Set when the voxels no longer match the shown mesh. LateUpdate calls UpdateMesh, which
    /// clears the flag before it rebuilds.
    /// </summary>
    [SerializeField, HideInInspector]
    bool DIRTY = false;

    /// <summary>
    /// Set when the voxels differ from what is on disk. Save clears it only after a write that does
    /// not throw.
    /// </summary>
    bool SAVE = false;

    string path;

    [SerializeField]
    public bool UseDualContour
    {
        get
        {
            return useDualContour;
        }
        set
        {
            useDualContour = value;
        }
    }

    /// <summary>
    /// Wraps BuildMeshCallback so that threaded builds in BuildMeshForLOD can hand it to the
    /// marcher.
    /// </summary>
    Drareria.MarchingCubes.MarchCallback mcCallback;

    /// <summary>
    /// Caches the block and camera positions, makes sure a MeshFilter and a MeshCollider exist, and
    /// sizes meshLODs. A mesh already on the filter becomes level 0.
    /// </summary>
    public void Awake()
    {
        mcCallback = new Drareria.MarchingCubes.MarchCallback(BuildMeshCallback);
        
        myWorldPosition = transform.position;
        _camPosition = Camera.main.transform.position;

        if (this.neighbors == null)
        {
            neighbors = new List<VoxelBlock>(27);
        }

        if (myMF == null)
        {
            this.gameObject.AddComponent<MeshFilter>();
        }

        if (myMC == null)
        {
            this.gameObject.AddComponent<MeshCollider>();
        }

        if (LODLevels < 1)
        {
            LODLevels = 1;
        }
        // LODLevels always ends up equal to the number of distances, so meshLODs has one slot per
        // distance.
        LODLevels = LODDistance.Length;
        meshLODs = new Mesh[LODLevels];
        if (myMF.sharedMesh != null)
        {
            meshLODs[0] = myMF.sharedMesh;
        }
        
    }

    /// <summary>
    /// Loads voxels only when none are serialized on the component. At play time a disk file takes
    /// priority over a Resources asset; in the editor only the asset is tried.
    /// </summary>
    public void Start()
    {
        DIRTY = false;

        if (myData == null)
        {
            if (Application.isPlaying)
            {
                // TryLoadFile moves and scales the block to the values stored in the file, so the
                // current transform is saved here and put back afterwards.
                Vector3 bkPos = transform.position;
                Vector3 bkSca = transform.localScale;
                if (!TryLoadFile())
                {
                    TryLoadAsset();
                }
                else
                {
                   
                    transform.position = bkPos;
                    transform.localScale = bkSca;
                }
            }
            else
            {
                TryLoadAsset();
            }
        }
    }

    /// <summary>
    /// Copies the terrain-wide settings from the parent. The distances are squared here so that
    /// later checks avoid square roots. Because the parent's values are copied again before
    /// squaring, a second call does not square them twice.
    /// </summary>
    public void SetParameters(DrareriaTerrain parent)
    {
        myWorldPosition = transform.position;
        _camPosition = Camera.main.transform.position;
      
        RealTimeSculpting = parent.RealTimeSculpting;
        UseDualContour = parent.UseDualContour;
        UseMultiThread = parent.UseMultiThreading;
        AmbientOcc = parent.CalculateAmbOcc;
        RunTimePaging = parent.Paging;
        GenerateTangents = parent.GenerateTangents;
        EnableLOD = parent.EnableLOD;
        LODLevels = parent.LODDistance.Length;
        Array.Copy(parent.LODDistance, LODDistance, parent.LODDistance.Length);
        // The unload range is half again the parent's distance, stored squared. For example, an
        // UnloadDistance of 100 gives 150² = 22500.
        unloadDistance = Mathf.Pow(parent.UnloadDistance * 1.5f, 2);

        LODLevels = LODDistance.Length;
        for (int i = 0; i < LODDistance.Length; i++)
        {
            LODDistance[i] = (LODDistance[i] * LODDistance[i]);
        }
        meshLODs = new Mesh[LODLevels];
        PAINT_COLORS = parent.PAINT_COLORS;
    }

    /// <summary>
    /// Queued on the main thread, so worker threads can call it. A null block, this block, or a
    /// block already in the list is ignored.
    /// </summary>
    public void AddNeighbor(VoxelBlock newNeighbor)
    {
        Loom.QueueOnMainThread(() =>
        {
            if (newNeighbor != null && newNeighbor != this &&
            neighbors != null && !neighbors.Contains(newNeighbor))
            {
                neighbors.Add(newNeighbor);
            }
        });
    }

    /// <summary>
    /// Runs at once on the calling thread. UnloadMe on a neighbouring block reaches it through
    /// SendMessage.
    /// </summary>
    public void RemoveNeighbor(VoxelBlock oldNeighbor)
    {
        if (oldNeighbor != null && oldNeighbor != this)
        {
            neighbors.Remove(oldNeighbor);
        }
    }
    
    /// <summary>
    /// On success the block takes the stored transform. SAVE is cleared because the disk already
    /// holds these voxels, and the mesh is built at once through UpdateMesh. Returns false when
    /// Load finds nothing.
    /// </summary>
    bool TryLoadFile()
    {
        myData = VoxelCellData.Load(FileName);

        if (myData != null)
        {
            transform.position = myData.position;
            transform.localScale = myData.localScale;
            SAVE = false;
            DIRTY = true;
            UpdateMesh(true);
            return true;
        }
        else
        {
            return false;
        }
    }
    
    bool TryLoadAsset()
    {
        string assetName = GetAssetName(gameObject.name);

        // check for cached mesh first
        Mesh myMesh = Resources.Load(assetName + "mesh", typeof(Mesh)) as Mesh;
        // A prebuilt mesh asset is shown as it is, and myData stays null, so this block has no
        // voxels to sculpt or to rebuild at another level.
        if (myMesh != null)
        {
            GetComponent<MeshFilter>().sharedMesh = myMesh;
            SAVE = false;
            DIRTY = false;
            return true;
        }

        // load voxels
        myData = Resources.Load(assetName, typeof(VoxelCellData)) as VoxelCellData;

        // A voxel asset sets SAVE so that the first Save writes a disk file for it. DIRTY follows
        // HasMesh, so only blocks that had a surface get rebuilt.
        if (myData != null)
        {
            transform.position = myData.position;
            transform.localScale = myData.localScale;
            SAVE = true;
            DIRTY = myData.HasMesh;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True when any resource exists under the name that GetAssetName builds.
    /// </summary>
    static public bool AssetExists(string blockName)
    {
        string assetName = GetAssetName(blockName);

        if (Resources.Load(assetName) != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The scene name plus the block name with dots and commas removed. It is the same as FileName
    /// without the ".vox" extension.
    /// </summary>
    static public string GetAssetName(string blockName)
    {
        string assetName = SceneManager.GetActiveScene().name + blockName;
        assetName = assetName.Replace(".", string.Empty);
        assetName = assetName.Replace(",", string.Empty);

        return assetName;
    }
    
    /// <summary>
    /// Level n covers squared distances from LODDistance[n-1] up to 90% of LODDistance[n]. In the
    /// 10% gap the current level is kept, so a camera sitting on a border does not flip between
    /// levels. With squared defaults {1024, 8100, ...}, a distance of 30 (900) gives 0, 31 (961)
    /// keeps ActiveLOD, and 50 (2500) gives 1. Any distance beyond the last entry gives the last
    /// level.
    /// </summary>
    int CalculateLOD()
    {
        int newLod = ActiveLOD;

        float distToViewer = Vector3.SqrMagnitude(_camPosition - myWorldPosition);
        
        for (int lod = 0; lod < LODLevels; lod++)
        {
            float minDist = (lod == 0) ? 0 : LODDistance[lod - 1];
            float maxDist = LODDistance[lod] * .9f;

            if (distToViewer >= minDist && distToViewer < maxDist)
            {
                newLod = lod;
            }
        }

        if (distToViewer > LODDistance[LODLevels - 1])
        {
            newLod = LODLevels - 1;
        }

        return newLod;
    }

    public delegate float GetDensityValueDelegate(Vector3 coord);
    public delegate void GoCallback(VoxelBlock origin, bool HasMesh);

    /// <summary>
    /// Turns the block's world size into a step per voxel and widens the grid by the gutter on
    /// every side. For example, lossyScale 16, 16 cells per axis and a gutter of 1 give a step of
    /// 1, an origin 9 units below the centre on each axis, and an 18-cell grid. The private Go then
    /// samples that grid.
    /// </summary>
    public IEnumerator Go(Material[] Materials, GetDensityValueDelegate densityGeneration, Triplet blockDimensions, int gutterSize, Color DefaultColor, GoCallback GC = null, bool CanGenerate = true, bool noCollider = false)
    {
        GutterSize = gutterSize;
        Vector3 scale = transform.lossyScale;
        scale.x /= blockDimensions.x;
        scale.y /= blockDimensions.y;
        scale.z /= blockDimensions.z;
        Vector3 position = transform.position - (transform.lossyScale * .5f + scale*gutterSize);

        blockDimensions += Triplet.one * gutterSize * 2;

        yield return Go(Materials, densityGeneration, blockDimensions, DefaultColor, position, scale, GC, CanGenerate, noCollider);
    }
    
    /// <summary>
    /// Tries the disk file, then the asset, and generates voxels only when both fail and
    /// CanGenerate allows it. The short waits push each attempt into a later frame.
    /// </summary>
    IEnumerator Go(Material[] Materials, GetDensityValueDelegate densityGeneration, Triplet blockDimensions, Color DefaultColor, Vector3 myPosition, Vector3 myScale, GoCallback GC = null, bool CanGenerate = true, bool noCollider = false)
    {
        bool needToMarch = false;

        GetComponent<Renderer>().materials = Materials;
        if (myData == null)
        {
            if (!TryLoadFile())
            {
               
                yield return new WaitForSeconds(.001f);

                if (!TryLoadAsset())
                {
                    yield return new WaitForSeconds(.001f);
                    if (CanGenerate)
                    {

                        myData = VoxelCellData.GetNewVoxelCellData();

                        myData.position = transform.position;
                        myData.localScale = transform.localScale;

                        if (UseMultiThread)
                        {
                            Loom.RunAsync(() =>
                            {
                                // Samples are stored x-major with z varying fastest: index =
                                // i·(y·z) + j·z + k. DoSculpt and HangCurtain use the same layout.
                                myData.oneDMap = new float[blockDimensions.x * blockDimensions.y * blockDimensions.z];
                                myData.dimensions = blockDimensions.ToVector3();
                                float last = densityGeneration(Vector3.zero + myPosition); int dimsYTimesZ = (blockDimensions.y * blockDimensions.z);
                                for (int i = 0; i < blockDimensions.x; i++)
                                {
                                    for (int j = 0; j < blockDimensions.y; j++)
                                    {
                                        for (int k = 0; k < blockDimensions.z; k++)
                                        {
                                            float newVal = densityGeneration(Vector3.Scale(new Vector3(i, j, k), myScale) + myPosition);
                                            myData.oneDMap[(i*dimsYTimesZ) + (j*blockDimensions.z) + k] = newVal;

                                            // needToMarch becomes true once two samples next to
                                            // each other in scan order have opposite signs.
                                            needToMarch = (needToMarch || newVal*last < 0);
                                            last = newVal;
                                        }
                                    }
                                }

                                // Colours cover the whole grid, gutter included, so each density
                                // index has a colour at the same index.
                                myData.colors = VoxelCellData.BuildColorArray(new Triplet(myData.dimensions), DefaultColor);

                                // Runs on the worker thread. EndGo queues the mesh build back onto
                                // the main thread.
                                EndGo(true, GC, noCollider);
                            });
                        }
                        else
                        {
                            myData.oneDMap = new float[blockDimensions.x * blockDimensions.y * blockDimensions.z];
                            myData.dimensions = blockDimensions.ToVector3();
                            float last = densityGeneration(Vector3.zero + myPosition); int dimsYTimesZ = (blockDimensions.y * blockDimensions.z);
                            for (int i = 0; i < blockDimensions.x; i++)
                            {
                                for (int j = 0; j < blockDimensions.y; j++)
                                {
                                    for (int k = 0; k < blockDimensions.z; k++)
                                    {
                                        float newVal = densityGeneration(Vector3.Scale(new Vector3(i, j, k), myScale) + myPosition);
                                        myData.oneDMap[(i * dimsYTimesZ) + (j * blockDimensions.z) + k] = newVal;

                                        needToMarch = (needToMarch || newVal * last < 0);
                                        last = newVal;
                                    }
                                }
                            }

                            myData.colors = VoxelCellData.BuildColorArray(new Triplet(myData.dimensions), DefaultColor);

                            EndGo(true, GC, noCollider);
                        }
                    }
                    else if (GC != null)
                    {
                        // No file, no asset and no generating: the block stays without a mesh.
                        GC(this, false);
                    }
                }
                else if (myData != null)
                {
                    // An asset that brought voxels is built like freshly generated data.
                    EndGo(true, GC, noCollider);
                }
                else if (GC != null)
                {
                    // A cached mesh asset brings no voxels: nothing is built, and the block shows
                    // that mesh.
                    GC(this, true);
                }
            }
            else
            {
                // TryLoadFile has already built the mesh, so the UpdateMesh queued by EndGo finds
                // DIRTY cleared and only reports to GC.
                EndGo(true, GC, noCollider);
            }
        }
        else
        {
            // Voxels were already present, so EndGo removes this component; GC is told there is no
            // mesh.
            EndGo(false, GC, noCollider);
        }

        yield break;
    }

    void EndGo(bool wasGenerating, GoCallback GC, bool noCollider)
    {
        bool needToBuildMesh = false;
        if (wasGenerating)
        {
            DIRTY = true;
            SAVE = true;
            needToBuildMesh = true;
        }
        else
        {
            // Unity defers Destroy to the end of the frame, so the callback below still receives a
            // live component.
            Destroy(this);

            if (GC != null)
            {
                GC(this, false);
            }
            return;
        }

        // The level is chosen before the build, so the first mesh is made at the level that suits
        // the camera.
        if (EnableLOD)
        {
            ActiveLOD = CalculateLOD();
        }
        else
        {
            ActiveLOD = 0;
        }
        
        if (needToBuildMesh)
        {
            if (noCollider)
            {
                // A large value keeps the countdown from reaching zero soon for blocks built
                // without a collider.
                ColliderUpdateTimer = 1000;
            }
            DIRTY = true;
            myData.HasMesh = true;
            // Go may reach this point on a worker thread, and Unity mesh and component calls have
            // to run on the main thread.
            Loom.QueueOnMainThread(() =>
            {
                UpdateMesh(!noCollider, GC);
            });
        }
        else
        {
            if (myMF != null)
            {
                myMF.sharedMesh = null;
            }
            myData.HasMesh = false;
            if (GC != null)
            {
                GC(this, myData != null && myData.HasMesh);
            }
        }
    }

    /// <summary>
    /// Deep copy of a jagged 3D array: every innermost array is copied, so the result shares no
    /// storage with the source.
    /// </summary>
    static float[][][] CopyArrayBuiltIn(float[][][] source)
    {
        int len = source.Length;
        float[][][] dest = new float[len][][];
        for (int i = 0; i < len; i++)
        {
            float[][] sourceX = source[i];
            int lenX = sourceX.Length;
            float[][] destX = new float[lenX][];
            for (int j = 0; j < lenX; j++)
            {
                float[] sourceY = sourceX[j];
                int lenY = sourceY.Length;
                float[] destY = new float[lenY];
                Array.Copy(sourceY, destY, lenY);
                destX[j] = destY;
            }
            dest[i] = destX;
        }
        return dest;
    }  

    public void UpdateMesh(bool updateCollider = true, GoCallback GC = null)
    {
        if (this != null && DIRTY && myData != null && myData.oneDMap != null)
        {
            // DIRTY is cleared first so LateUpdate does not start the same rebuild again. Every
            // other cached LOD is freed because it was built from the old voxels; the active one
            // is rebuilt in place.
            DIRTY = false;
            for (int i = 0; i < meshLODs.Length; i++)
            {
                if (i != ActiveLOD)
                {
                    Destroy(meshLODs[i]);
                    meshLODs[i] = null;
                }
            }

            // With LOD disabled, EndGo leaves ActiveLOD at 0.
            if (ActiveLOD < LODLevels || !EnableLOD)
            {
                BuildMeshForLOD(ActiveLOD, updateCollider, GC);
            }
            else
            {
                Debug.Log("Not updating, lod out of range.");
                if (GC != null)
                {
                    GC(this, false);
                }
            }
        }
        else if(GC != null)
        {
            // Nothing to rebuild, as when LateUpdate built the mesh first: the caller learns
            // whether the block has one.
            GC(this, myData != null && myData.HasMesh);
        }
    }

    /// <summary>
    /// Levels above 0 build from a smaller grid, resampled with its gutter kept. For level n of L,
    /// each inner axis is scaled by (1 − n/(L−1))². With L = 4, a gutter of 1 and a 34-cell grid
    /// (gutter term 4), level 1 gives 30·0.444 + 4 ≈ 17.3 cells before the Triplet conversion,
    /// level 2 about 7.3, and level 3 just 4.
    /// </summary>
    void BuildMeshForLOD(int LOD2Build, bool updateCollider, GoCallback GC = null)
    {
        if (LOD2Build < meshLODs.Length && myData != null && myData.oneDMap != null)
        {
            int gutter = GutterSize * 2 + 2;

            float[] map = myData.oneDMap;
            Triplet dim = new Triplet(myData.dimensions);
            if (LOD2Build > 0)
            {
                float frac = Mathf.Pow(1 - LOD2Build / Math.Max((float)(LODLevels - 1), 1), 2);
                dim = new Triplet((myData.dimensions - Vector3.one * gutter) * frac + Vector3.one * gutter);

                map = Drareria.MarchingCubes.Resample3DArrayWithGutter<float>(myData.oneDMap, new Triplet(myData.dimensions), dim, GutterSize);
            }

            Mesh mesh;
            // A cached mesh object for this level is reused and refilled, so no new Mesh is
            // created.
            if (meshLODs[LOD2Build] != null)
            {
                mesh = meshLODs[LOD2Build];
            }
            else
            {
                mesh = new Mesh();
            }

            // The march callback only receives the mesh, so the level, grid size and caller
            // callback are kept in fields. A threaded build sets them again just before its own
            // callback, so a second build started meanwhile does not mix them up.
            _lod2build = LOD2Build;
            _lodDim = dim;
            _buildMeshCallback = GC;

            // Threaded marching is used only at play time. In the editor the build always runs
            // inline.
            if (Application.isPlaying && UseMultiThread)
            {
                MarchingCubes.MarchCallback callback = (ref Mesh m, bool u) =>
                {
                    _lod2build = LOD2Build;
                    _lodDim = dim;
                    _buildMeshCallback = GC;
                    mcCallback(ref m, u);
                };
                if (!UseDualContour)
                {
                    MarchingCubes.MarchThreaded(map, dim, mesh, callback, GutterSize, AmbientOcc, 0, updateCollider, GenerateTangents);
                }
                else
                {
                    DualContour.MarchThreaded(map, dim, mesh, callback, GutterSize, AmbientOcc, 0, updateCollider, GenerateTangents);
                }
            }
            else
            {
                if (!UseDualContour)
                {
                    MarchingCubes.March(map, dim, ref mesh, GutterSize, AmbientOcc, 0, GenerateTangents);
                }
                else
                {
                    DualContour.March(map, dim, ref mesh, GutterSize, AmbientOcc, 0, GenerateTangents);
                }
                // The inline path calls the callback directly, with the fields already set above.
                BuildMeshCallback(ref mesh, updateCollider);
            }
        }
        else if (GC != null)
        {
            GC(this, false);
        }
    }
    int _lod2build;
    Triplet _lodDim;
    GoCallback _buildMeshCallback;

    /// <summary>
    /// Runs after every build, threaded or inline. It records whether the mesh has triangles, maps
    /// the vertices into the block's space, stores the mesh under the level that was built, and
    /// refreshes the view and the collider before calling the caller's callback.
    /// </summary>
    void BuildMeshCallback(ref Mesh mesh, bool updateCollider = true)
    {
        if (myData == null || mesh == null)
        {
            return;
        }
        myData.HasMesh = (mesh.triangles.Length > 0);
        if (myData.HasMesh)
        {
            Triplet dim = _lodDim;

            if (PAINT_COLORS)
            {
                if (myData.colors == null)
                {
                    Debug.LogError("No COLORS!");
                }
                MarchingCubes.ApplyColorsToMesh(ref mesh, ref myData.colors, dim, AmbientOcc);
            }

            // The marcher leaves vertices in grid cells. Centring them on the grid and dividing by
            // the inner width makes the block span about −0.5 to 0.5 locally. For example, with 34
            // cells and a gutter of 1, x = 33 becomes (33 − 17)/32 = 0.5.
            if (_lod2build > 0)
            {
                float gutter = GutterSize * 2;
                TranslateAndScaleGeometry(mesh, Vector3.one / (dim.x - gutter), -dim.ToVector3() * 0.5f);
            }
            else
            {
                TranslateAndScaleGeometry(mesh, Vector3.one / (myData.dimensions.x - (GutterSize * 2)), -myData.dimensions * 0.5f);
            }
        }
        else if (!RealTimeSculpting)
        {
            // An empty block that will never be sculpted turns off its collider, its renderer and
            // its own updates.
            if (myMC != null)
            {
                myMC.enabled = false;
            }
            GetComponent<Renderer>().enabled = false;
            enabled = false;
        }
        
        // A build for a level that is no longer active is only cached; the filter keeps showing
        // the active level.
        meshLODs[_lod2build] = mesh;

        if (ActiveLOD >= 0 && ActiveLOD < meshLODs.Length && meshLODs[ActiveLOD] != null)
        {
            myMF.mesh = meshLODs[ActiveLOD];
        }
        
        // The collider only ever takes the level-0 mesh. It is cleared first, so a block whose
        // level 0 is missing ends up with no collider.
        if (updateCollider && myMC.enabled)
        {
            if ((_lod2build == 0 && !RealTimeSculpting) || RealTimeSculpting)
            {
                myMC.sharedMesh = null;
                if (meshLODs[0] != null)
                {
                    myMC.sharedMesh = meshLODs[0];
                }
                if (Application.isPlaying)
                {
                    ColliderUpdateTimer = ColliderUpdateRate + UnityEngine.Random.value * ColliderUpdateRate;
                }
            }
        }
        if (_buildMeshCallback != null)
        {
            _buildMeshCallback(this, myData.HasMesh);
        }

        // Terrain with no paging, LOD or sculpting drops its voxels once the mesh exists. After
        // that UpdateMesh and BuildMeshForLOD have nothing to rebuild from.
        if (!RunTimePaging && !EnableLOD && !RealTimeSculpting)
        {
            myData = null;
        }
    }

    /// <summary>
    /// Checks paging and the level on a timer rather than every frame.
    /// </summary>
    void Update()
    {
        ColliderUpdateTimer -= Time.deltaTime;
        if (RunTimePaging || EnableLOD)
        {
            LODTimer -= Time.deltaTime;

            if (LODTimer < 0)
            {
                _camPosition = Camera.main.transform.position;
                float unloadDist = Vector3.SqrMagnitude(_camPosition - transform.position);
                // Far blocks are checked less often, up to 5 seconds apart. A distance of 30 gives
                // 900·0.001 = 0.9 s plus up to 0.1 s of random spread, and a distance of 100
                // already hits the cap. The random part keeps blocks from all checking in the same
                // frame.
                LODTimer = Mathf.Min(unloadDist * 0.001f + UnityEngine.Random.value * .1f, 5);
                
                // ActiveLOD −1 means this block is already unloaded, so it is not unloaded a
                // second time.
                if (RunTimePaging && unloadDist > unloadDistance && ActiveLOD != -1)
                {
                    UnloadMe();
                }

                if (!EnableLOD)
                {
                    return;
                }

                int newLOD = CalculateLOD();

                if (newLOD == ActiveLOD)
                {
                    return;
                }

                if (ActiveLOD == -1)
                {
                    // An unloaded block comes back only within reach. The unload dropped its level,
                    // so the mesh is built again at the new one.
                    if (unloadDist <= unloadDistance)
                    {
                        ReloadMe();
                        ActiveLOD = newLOD;
                        DIRTY = true;
                    }
                    return;
                }

                // A level switch waits until the current level's mesh exists, so a block still on
                // its first build is left alone.
                if (meshLODs[ActiveLOD] != null)
                {
                    // Set first, so a build that calls back at once shows the new level.
                    ActiveLOD = newLOD;
                    if (meshLODs[newLOD] == null)
                    {
                        // The filter keeps the old mesh until BuildMeshCallback swaps in the new
                        // level.
                        BuildMeshForLOD(newLOD, true);
                    }
                    else
                    {
                        myMF.mesh = meshLODs[newLOD];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after every Update, sculpt calls included, so all the edits made in one frame lead to a
    /// single rebuild.
    /// </summary>
    void LateUpdate()
    {
        if (DIRTY)
        {
            UpdateMesh();
        }
    }

    /// <summary>
    /// Tells the parent and this object that the block is gone, hides it, removes it from its
    /// neighbours, then saves on a worker thread and destroys the GameObject once the save has
    /// finished. Without voxels the block stays hidden with ActiveLOD −1 and is not destroyed.
    /// </summary>
    public void UnloadMe()
    {
        // Read here on the main thread, so that the save on a worker thread below finds the file
        // name and the serializer's folder ready.
        _ = FileName;
        _ = VoxelSerializer.Instance;

        Loom.RunLowPriority(() =>
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null.
            if (this == null)
            {
                return;
            }

            if (transform.parent != null)
            {
                // The same NotifyChildDeath event is sent to the parent and to this GameObject,
                // through any VoxelBlockMessages handlers they have.
                VoxelBlockMessagesData message = ExecuteEvents.ValidateEventData<VoxelBlockMessagesData>(new VoxelBlockMessagesData(EventSystem.current, name));

                ExecuteEvents.Execute<VoxelBlockMessages>(transform.parent.gameObject, message, (x, y) => x.NotifyChildDeath(message));
                ExecuteEvents.Execute<VoxelBlockMessages>(gameObject, message, (x, y) => x.NotifyChildDeath(message));
            }

            // −1 lets Update skip paging for this block and try a reload when the camera comes
            // back within range.
            ActiveLOD = -1;
            GetComponent<Renderer>().enabled = false;
            GetComponent<Collider>().enabled = false;
            if (neighbors != null)
            {
                foreach (VoxelBlock n in neighbors)
                {
                    if (n != null)
                    {
                        // DontRequireReceiver makes a neighbour without a RemoveNeighbor receiver
                        // a silent no-op.
                        n.SendMessage("RemoveNeighbor", this, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            

            if (myData != null)
            {
                Loom.RunAsync(() =>
                {
                    // SAVE is forced on so the voxels are written even when nothing was edited.
                    // The GameObject is destroyed only after the write finishes; a failed write
                    // (SAVE still set) keeps the block, which comes back at level 0 with its voxels.
                    SAVE = true;
                    Save();
                    if (this == null)
                    {
                        return;
                    }
                    Loom.QueueOnMainThread(() =>
                    {
                        if (SAVE)
                        {
                            ReloadMe();
                            ActiveLOD = 0;
                            DIRTY = true;
                            return;
                        }
                        try
                        {
                            if (!Application.isPlaying)
                            {
                                DestroyImmediate(gameObject);
                            }
                            else
                            {
                                Destroy(gameObject);
                            }
                        }
                        catch (MissingReferenceException) { }
                    });
                });
            }
            
            return;
        });
    }

    /// <summary>
    /// Asks the parent to take the block back, keyed by the position that SavableTerrain.GetVector3
    /// derives from its name, and turns the renderer and collider back on. The callers set the
    /// level and DIRTY for the rebuild.
    /// </summary>
    void ReloadMe()
    {
        Debug.Log("Reloading");
        Loom.RunLowPriority(() =>
        {
            transform.parent.SendMessage("NotifyChildBirth", new KeyValuePair<Vector3, VoxelBlock>(SavableTerrain.GetVector3(name), this));
            GetComponent<Renderer>().enabled = true;
            myMC.enabled = true;
        });
    }

    /// <summary>
    /// Writes only while SAVE is set. An exception is logged and leaves SAVE set, which is how
    /// UnloadMe detects a failed write.
    /// </summary>
    public void Save()
    {
        try
        {
            if (SAVE)
            {
                myData.Save(FileName);
                SAVE = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    void OnDestroy()
    {
        // Frees the mesh held by the filter together with the component.
        DestroyImmediate(GetComponent<MeshFilter>().mesh);
    }

    /// <summary>
    /// Hands the brush to the parent object, which receives PerformSculptAction. Nothing happens
    /// when sculpting is off or when no receiver exists.
    /// </summary>
    public void Sculpt(SculptParameters sp)
    {
        if (!RealTimeSculpting)
        {
            return;
        }

        transform.parent.SendMessage("PerformSculptAction", sp, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Tests the brush sphere against an axis-aligned box around the block that includes the
    /// gutter. For example, 34 cells with a gutter of 1 give a half-size of 34/32 · 0.5 = 0.53125
    /// times lossyScale per axis.
    /// </summary>
    public bool SculptHasImpact(SculptParameters sp)
    {
        if (myData == null)
        {
            return false;
        }

        Vector3 blockPosition = transform.position;

        float scaleWithGutter = (myData.dimensions.x / (myData.dimensions.x - GutterSize * 2));
        
        Vector3 halfRefinedScale = Vector3.one * scaleWithGutter * .5f;

        halfRefinedScale.Scale(transform.lossyScale);

        Vector3 minPos = blockPosition - halfRefinedScale;
        Vector3 maxPos = blockPosition + halfRefinedScale;
        return BoxIntersectsSphere(minPos, maxPos, sp.point, sp.radius);
    }

    /// <summary>
    /// Changes densities or colours inside the brush and returns true when anything changed. The
    /// changes are left for LateUpdate to turn into a new mesh. The colour array has to match the
    /// density array in size.
    /// </summary>
    public bool DoSculpt(SculptParameters sp)
    {
        if (myData == null)
        {
            return false;
        }

        if (sp.radius == 0)
        {
            return false;
        }

        // Local coordinates run from about −0.5 to 0.5. Multiplying by the inner width and adding
        // half the grid gives cell coordinates, so the block centre maps to cell 17 in a 34-cell
        // grid with a gutter of 1.
        Vector3 sculptCenterCoords = transform.InverseTransformPoint(sp.point);
        sculptCenterCoords.x *= (myData.dimensions.x - GutterSize * 2);
        sculptCenterCoords.y *= (myData.dimensions.y - GutterSize * 2);
        sculptCenterCoords.z *= (myData.dimensions.z - GutterSize * 2);
        sculptCenterCoords += (myData.dimensions * 0.5f);
        
        // The brush radius in cells: a unit diagonal times the radius, stretched per axis by cells
        // per world unit. With uniform scale 16, 32 inner cells and radius 2, each component is
        // about 2.31 and the magnitude is 4.
        Vector3 refinedScale = Vector3.one.normalized * sp.radius;

        refinedScale.x *= (myData.dimensions.x - GutterSize * 2) / transform.lossyScale.x;
        refinedScale.y *= (myData.dimensions.y - GutterSize * 2) / transform.lossyScale.y;
        refinedScale.z *= (myData.dimensions.z - GutterSize * 2) / transform.lossyScale.z;

        float radius = refinedScale.magnitude;

        // The loop box is clamped to the grid, so brushes that overlap the block's edge touch only
        // cells inside it.
        int minx = Mathf.FloorToInt(Mathf.Max(0, sculptCenterCoords.x - radius));
        int miny = Mathf.FloorToInt(Mathf.Max(0, sculptCenterCoords.y - radius));
        int minz = Mathf.FloorToInt(Mathf.Max(0, sculptCenterCoords.z - radius));

        int maxx = Mathf.CeilToInt(Mathf.Min(myData.dimensions.x, sculptCenterCoords.x + radius));
        int maxy = Mathf.CeilToInt(Mathf.Min(myData.dimensions.y, sculptCenterCoords.y + radius));
        int maxz = Mathf.CeilToInt(Mathf.Min(myData.dimensions.z, sculptCenterCoords.z + radius));

        // Multiplying by this turns a squared cell distance into a fraction of the squared radius,
        // which is 1 at the brush edge.
        float invSqrRadius = 1.0f / refinedScale.sqrMagnitude;

        // square shape - up vector and right vector
        Camera cam = Camera.main;

        // The cube brush is oriented by the camera: its depth runs along the mouse ray, and its
        // sides follow the camera's right and up vectors.
        Ray camLine = cam.ScreenPointToRay(Input.mousePosition);
        Vector3 right = cam.transform.right;
        Vector3 up = cam.transform.up;

        float mag = 0;

        float cubeDist;
        float t = 0;
        float power = sp.power;

        int dimsZ = (int)myData.dimensions.z;
        int dimsYTimesZ = (int)myData.dimensions.y * dimsZ;
        for (int i = minx; i < maxx; i++)
        {
            for (int j = miny; j < maxy; j++)
            {
                for (int k = minz; k < maxz; k++)
                {
                    cubeDist = 0;
                    Vector3 pos3D = new Vector3(i, j, k);
                    int index = (i * dimsYTimesZ) + (j * dimsZ) + k;
                    float myValue = myData.oneDMap[index];

                    switch (sp.shape)
                    {
                        case SculptBrushShapes.Cube:
                            pos3D -= (myData.dimensions * 0.5f);
                            pos3D.x /= (myData.dimensions.x - GutterSize * 2);
                            pos3D.y /= (myData.dimensions.y - GutterSize * 2);
                            pos3D.z /= (myData.dimensions.z - GutterSize * 2);
                            pos3D = transform.TransformPoint(pos3D);
                            // Each cell is taken back to world space so that DoCubeSculpt can
                            // measure it against the camera ray.
                            t = DoCubeSculpt(pos3D, camLine, right, up, sp.radius * .5f, sp, myValue);
                            cubeDist = myValue - t;
                            break;
                        case SculptBrushShapes.Sphere:
                            {
                                Vector3 diff = pos3D - sculptCenterCoords;
                                t = myValue;
                                cubeDist = 0;
                                // A cosine falloff goes from 1 at the centre to 0 at the radius,
                                // and invSqrRadius turns the squared distance into a 0 to 1
                                // fraction.
                                cubeDist = (Mathf.Cos(Mathf.Clamp01((diff).sqrMagnitude * invSqrRadius) *Mathf.PI)) * 0.5f + 0.5f;
                                if (cubeDist > 0)
                                {
                                    // Positive power pulls the value towards −1 and zero or
                                    // negative power pulls it towards +1, weighted by the falloff
                                    // times power.
                                    t = Mathf.Lerp(myValue, (power > 0 ? -1 : 1), Mathf.Abs((cubeDist * power)));
                                }
                            }
                            break;
                    }

                    switch (sp.mode)
                    {
                        case SculptMode.Sculpt:
                            // cubeDist becomes the change to this cell and is added to mag below.
                            cubeDist = myValue - t;
                            myValue = t;
                            // Smoothness limits how far below zero the new value can go. With
                            // smoothness 0 the floor is −0.00001; with 1 there is no limit. For
                            // example, t = −0.8 with smoothness 0.5 is floored to about −0.4.
                            myValue = Mathf.Max(myValue, Mathf.Lerp(-0.00001F, -Mathf.Abs(myValue), sp.smoothness));
                            myData.oneDMap[index] = myValue;
                            if (Application.isPlaying)
                            {
                                // In play mode the colour is dragged towards the paint colour in
                                // proportion to five times the size of the density change.
                                myData.colors[index] = Color.Lerp(myData.colors[index], sp.texturePaint, Mathf.Abs(cubeDist) * 5f);
                            }
                            break;
                        case SculptMode.Paint:
                            // Paint mode changes colours only, by the brush falloff times power;
                            // the densities stay as they were.
                            myData.colors[index] = Color.Lerp(myData.colors[index], sp.texturePaint, Mathf.Abs(cubeDist) * power);
                            break;
                        case SculptMode.Smooth:
                            // Smoothing pulls the value towards zero by the falloff times power.
                            t = Mathf.Lerp(myValue, 0, Mathf.Abs(cubeDist * power));
                            myData.oneDMap[index] = t;
                            cubeDist = myValue - t;
                            break;
                    }

                    // mag collects the change over all cells in the box. Zero means the stroke
                    // changed nothing.
                    mag += cubeDist;
                }
            }
        }

        if (mag != 0)
        {
            DIRTY = true;
            SAVE = true;

            // A large change, or any change in the editor, sets the collider countdown to −1.
            if (Mathf.Abs(mag) > 10 || !Application.isPlaying)
            {
                ColliderUpdateTimer = -1;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the new density for one cell under the camera-aligned cube brush. xDist and yDist
    /// say how far inside the half-width the cell lies across the ray, and zDist how far the cell's
    /// foot on the ray lies from sp.point; all three positive means the cell is inside. For
    /// example, with CubeRadius 1, a cell 0.25 off the ray at the brush depth has a smallest margin
    /// of 0.75, and power 0.5 moves d halfway to −0.75.
    /// </summary>
    float DoCubeSculpt(Vector3 coords, Ray sculptLine, Vector3 right, Vector3 up, float CubeRadius, SculptParameters sp, float d)
    {
        float cubeDist;
        // The point on the ray closest to the cell.
        Vector3 linePos = sculptLine.origin + sculptLine.direction * Vector3.Dot(sculptLine.direction, coords - sculptLine.origin);
        // Perpendicular to both the ray and the cell's offset from it. Its length is the cell's
        // distance from the ray, because the ray direction has unit length.
        Vector3 worldProject = Vector3.Cross(sculptLine.direction, coords - sculptLine.origin);

        float worldProjX = Vector3.Dot(right, worldProject);
        Vector3 projPointX = right * worldProjX;
        float xDist = CubeRadius - projPointX.magnitude;

        float worldProjY = Vector3.Dot(up, worldProject);
        Vector3 projPointY = up * worldProjY;
        float yDist = CubeRadius - projPointY.magnitude;

        Vector3 mousePoint = sp.point - linePos;
        float zDist = CubeRadius - mousePoint.magnitude;

        bool pass = (xDist >= 0 && yDist >= 0 && zDist >= 0);
        // Cells up to one unit outside the cube on every axis form a skirt around it. They are
        // changed only when the sign of d matches the sign of power.
        bool overhang = (xDist >= -1 && yDist >= -1 && zDist >= -1);
        if (pass)
        {
            cubeDist = Mathf.Min(Mathf.Min(Mathf.Abs(xDist), Mathf.Abs(yDist)), Mathf.Abs(zDist));
            cubeDist *= (sp.power > 0 ? 1 : -1);
            if (pass || Mathf.Abs(d) > Mathf.Abs(cubeDist))
            {
                d = Mathf.Lerp(d, -cubeDist, Mathf.Abs(sp.power));
            }
        }
        else if (overhang && (d * sp.power) >= 0)
        {
            // hang the curtain
            // get closest of x, y, or z distance to fill it in
            if (xDist >= 0)
            {
                // When exactly one margin is negative, that margin is the distance to the cube.
                // When several are negative, the negative Euclidean length of those margins is
                // used.
                if (yDist >= 0 && zDist < 0)
                {
                    cubeDist = zDist;
                }
                else if (zDist >= 0 && yDist < 0)
                {
                    cubeDist = yDist;
                }
                else
                {
                    cubeDist = -Mathf.Sqrt(zDist * zDist + yDist * yDist);
                }
            }
            else if (yDist >= 0)
            {
                if (zDist >= 0)
                {
                    cubeDist = xDist;
                }
                else
                {
                    cubeDist = -Mathf.Sqrt(xDist * xDist + zDist * zDist);
                }
            }
            else if (zDist >= 0)
            {
                cubeDist = -Mathf.Sqrt(xDist * xDist + yDist * yDist);
            }
            else
            {
                cubeDist = -(new Vector3(zDist, yDist, xDist).magnitude);
            }

            // A skirt cell changes only when its distance to the cube is smaller than its current
            // magnitude. The sign then follows power before blending.
            if (-cubeDist < Mathf.Abs(d))
            {
                cubeDist *= (sp.power < 0 ? 1 : -1);
                d = Mathf.Lerp(d, cubeDist, Mathf.Abs(sp.power));
            }
        }
        else
        {
            cubeDist = 0;
        }

        return d;
    }

    // http://stackoverflow.com/questions/4578967/cube-sphere-intersection-test
    static bool BoxIntersectsSphere(Vector3 Bmin, Vector3 Bmax, Vector3 C, float r)
    {

        // Adds up, per axis, the squared gap between the centre and the box; axes where the centre
        // lies within the box add nothing. For example, box 0..1, centre (2, 0.5, 0.5) and r = 1
        // give dmin = 1, so the two touch.
        float dmin = 0;

        for (int i = 0; i < 3; i++)
        {
            if (C[i] < Bmin[i])
            {
                dmin += (C[i] - Bmin[i]) * (C[i] - Bmin[i]);
            }
            else if (C[i] > Bmax[i])
            {
                dmin += (C[i] - Bmax[i]) * (C[i] - Bmax[i]);
            }
        }

        return dmin <= r * r;
    } // overlaps

    /// <summary>
    /// Inverse-distance weighted average of the cells in a cube of side 2·ceil(radius)+1 around
    /// index; the centre has weight 1. With radius 1, the 6 face neighbours weigh 1, the 12 edge
    /// neighbours about 0.707 and the 8 corners about 0.577, about 20.1 in all. Cells whose index
    /// falls outside the array are skipped.
    /// </summary>
    float CalcSmoothed(int index, int xStride, int yStride, float radius)
    {
        float total = myData.oneDMap[index];
        float totalDist = 1;
        int radCeil = Mathf.CeilToInt(radius);
        for (int x = -radCeil; x <= radCeil; x++)
        {
            for (int y = -radCeil; y <= radCeil; y++)
            {
                for (int z = -radCeil; z <= radCeil; z++)
                {
                    int newIndex = index + x * xStride + y * yStride + z;
                    if (newIndex >= 0 && newIndex < myData.oneDMap.Length)
                    {
                        float dist = Mathf.Sqrt(x * x + z * z + y * y);
                        if (dist > 0)
                        {
                            dist = 1 / dist;
                            total += myData.oneDMap[newIndex] * dist;
                            totalDist += dist;
                        }
                    }
                }
            }
        }
        return (total / totalDist);
    }

    /// <summary>
    /// Sets −1 in every cell near any face: index ≤ GutterSize+2 or ≥ size−GutterSize−1. With a
    /// gutter of 1 and 34 cells, that is indices 0–3 and 32–33 on each axis.
    /// </summary>
    void HangCurtain()
    {
        Debug.Log("Hanging curtain...");
        int dimsYTimesZ = (int)(myData.dimensions.y * myData.dimensions.z);
        int dimsZ = (int)myData.dimensions.z;
        for (int i = 0; i < myData.dimensions.x; i++)
        {
            for (int j = 0; j < myData.dimensions.y; j++)
            {
                for (int k = 0; k < myData.dimensions.z; k++)
                {
                    if (i <= GutterSize + 2 || i >= myData.dimensions.x - GutterSize - 1 || j <= GutterSize + 2 || j >= myData.dimensions.y - GutterSize - 1 ||
                        k <= GutterSize + 2 || k >= myData.dimensions.z - GutterSize - 1)
                    {
                        myData.oneDMap[(i * dimsYTimesZ) + (j * dimsZ) + k] = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scales first, then adds the offset, and recalculates the bounds. The order is the reverse of
    /// TranslateAndScaleGeometry.
    /// </summary>
    public static void ScaleAndTranslateGeometry(Mesh mesh, Vector3 scale, Vector3 translate)
    {
        if (mesh == null)
        {
            return;
        }

        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Vector3.Scale(vertices[i], scale) + translate;
        }
        
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Adds the offset, then scales. BuildMeshCallback relies on this order: with an offset of −17
    /// and a scale of 1/32, x = 33 becomes 0.5.
    /// </summary>
    public static void TranslateAndScaleGeometry(Mesh mesh, Vector3 scale, Vector3 translate)
    {
        if (mesh == null)
        {
            return;
        }

        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Vector3.Scale(vertices[i]+translate, scale);
        }

        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Scales the filter's mesh about its local origin, changing the mesh in place. Returns false
    /// when the filter holds no mesh.
    /// </summary>
    public bool ScaleMyMesh(Vector3 scale)
    {
        Mesh mesh = myMF.mesh;

        if (mesh == null)
        {
            return false;
        }

        TranslateAndScaleGeometry(mesh, scale, Vector3.zero);

        return true;
    }
}
