/*
 * Holds one voxel cell as a ScriptableObject: densities and colours in flat arrays, plus position,
 * scale and dimensions. The Convert methods flatten jagged [x][y][z] arrays with z fastest, so
 * element [i][j][k] lands at (i·Y + j)·Z + k; for 2×3×4, [1][2][3] is index 23 of 24. Save and
 * Load pass through the shared VoxelSerializer.Instance under a lock, copying arrays in both
 * directions so the cell and the shared object never hold the same array.
 */
using UnityEngine;
using System;

[Serializable]
public class VoxelCellData : ScriptableObject
{
    static string persistentDataPath = null;
    [NonSerialized]public bool DIRTY = false;
    [SerializeField]public float[] oneDMap;
    [SerializeField]public Vector3 dimensions;
    [SerializeField]public Color[] colors;
    [SerializeField]public Vector3 position;
    [SerializeField]public Vector3 localScale;
    [SerializeField]public bool HasMesh;

    static VoxelCellData instance = null;

    public void OnEnable()
    {
        if (persistentDataPath == null)
        {
            persistentDataPath = Application.persistentDataPath;
        }
    }

    public void ConvertDensityArray(float[] densityMap, Drareria.Triplet dim)
    {
        // The array is copied, so later edits to densityMap do not reach the cell.
        oneDMap = new float[densityMap.Length];
        Array.Copy(densityMap, 0, oneDMap, 0, densityMap.Length);
        dimensions = new Vector3(dim.x, dim.y, dim.z);
    }

    public void ConvertDensityArray(float[][][] densityMap)
    {
        // Sizes come from the first row and column; every row must match them, and each dimension
        // must be non-empty or the [0] lookups throw.
        dimensions = new Vector3(densityMap.Length, densityMap[0].Length, densityMap[0][0].Length);

        int newSize = densityMap.Length * densityMap[0].Length * densityMap[0][0].Length;
        oneDMap = new float[newSize];
        int localPos = 0;
        for (int ii = 0; ii < densityMap.Length; ++ii)
        {
            for (int jj = 0; jj < densityMap[ii].Length; ++jj)
            {
                if (densityMap != null)
                {
                    Array.Copy(densityMap[ii][jj], 0, oneDMap, localPos, densityMap[ii][jj].Length);
                    localPos += densityMap[ii][jj].Length;
                }
            }
        }
    }

    public void ConvertColorArray(Color[][][] colorMap)
    {
        // Same layout and size rule as the density conversion, but dimensions is left untouched.
        int newSize = colorMap.Length * colorMap[0].Length * colorMap[0][0].Length;
        colors = new Color[newSize];
        int localPos = 0;
        for (int ii = 0; ii < colorMap.Length; ++ii)
        {
            for (int jj = 0; jj < colorMap[ii].Length; ++jj)
            {
                Array.Copy(colorMap[ii][jj], 0, colors, localPos, colorMap[ii][jj].Length);
                localPos += colorMap[ii][jj].Length;
            }
        }
    }

    public static Color[] BuildColorArray(Drareria.Triplet dimensions, Color defaultColor)
    {
        if (dimensions == null)
        {
            return null;
        }
        // The length is the product of the three sizes, and every entry starts as defaultColor.
        Color[] newcolors = new Color[dimensions.x * dimensions.y * dimensions.z];
        for (int ii = 0; ii < newcolors.Length; ++ii)
        {
            newcolors[ii] = defaultColor;
        }
        return newcolors;
    }

    public static VoxelCellData Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access and shared afterwards; GetNewVoxelCellData gives a
                // separate object on each call.
                instance = VoxelCellData.CreateInstance<VoxelCellData>();
            }
            return instance;
        }
    }

    public static VoxelCellData GetNewVoxelCellData()
    {
        return CreateInstance<VoxelCellData>();

    }

    public void Save(string fileName)
    {
        VoxelSerializer vs = VoxelSerializer.Instance;
        // Locking the shared serializer keeps concurrent saves and loads from mixing their fields;
        // an exception from VoxelSerializer.Save passes to the caller after the lock is released.
        // colors and oneDMap must both be set.
        lock (vs)
        {
            vs.colors = new Color[colors.Length];
            Array.Copy(colors, vs.colors, colors.Length);
            vs.oneDMap = new float[oneDMap.Length];
            Array.Copy(oneDMap, vs.oneDMap, oneDMap.Length);
            vs.localScale = localScale;
            vs.position = position;
            vs.dimensions = dimensions;
            VoxelSerializer.Save(vs, fileName);
        }
    }

    public static VoxelCellData Load(string fileName)
    {
        VoxelSerializer vs = null;
        VoxelCellData cellData = null;
        lock (VoxelSerializer.Instance)
        {
            Vector3 pos = Vector3.zero;
            Vector3 sc = Vector3.zero;
            vs = VoxelSerializer.Load(fileName, ref pos, ref sc);

            // A missing file, a web player, a failed read or a file without colours gives null;
            // HasMesh is not stored in the file and stays false.
            if (vs != null && vs.colors != null && vs.oneDMap != null)
            {
                cellData = GetNewVoxelCellData();
                cellData.colors = new Color[vs.colors.Length];
                Array.Copy(vs.colors, cellData.colors, vs.colors.Length);
                cellData.oneDMap = new float[vs.oneDMap.Length];
                Array.Copy(vs.oneDMap, cellData.oneDMap, vs.oneDMap.Length);
                // Position and scale come back through the ref arguments, which Load fills from
                // the file.
                cellData.localScale = sc;
                cellData.position = pos;
                cellData.dimensions = vs.dimensions;
            }
        }

        return cellData;
    }

    public static Color[][][] BuildColorArray(Vector3 _size, Color _default)
    {
        Color[][][] newcolors;
        // Each size is cast to int for the array lengths, and all entries start as _default.
        newcolors = new Color[(int)_size.x][][];
        for (int ii = 0; ii < _size.x; ++ii)
        {
            newcolors[ii] = new Color[(int)_size.y][];
            for (int jj = 0; jj < _size.y; ++jj)
            {
                newcolors[ii][jj] = new Color[(int)_size.z];
                for (int kk = 0; kk < _size.z; ++kk)
                {
                    newcolors[ii][jj][kk] = _default;
                }
            }
        }
        return newcolors;
    }
}
