/*
 * Reads and writes one voxel cell as a binary file under the persistent data path. BinaryFormatter
 * drives the file, but its contents come from GetObjectData, which writes through a FastSerializer
 * writer a colour flag, an entry count, each density followed by its RGBA when colours exist, then
 * position, localScale and dimensions; the SerializationInfo constructor reads them back in
 * exactly that order. One shared Instance acts as a staging object that VoxelCellData locks and
 * fills before Save and locks around Load.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class VoxelSerializer : ISerializable
{
    static string persistentDataPath = null;
    [NonSerialized]public bool DIRTY = false;
    [SerializeField]public float[] oneDMap;
    [SerializeField]public Vector3 dimensions;
    [SerializeField]public Color[] colors;
    [SerializeField]public Vector3 position;
    [SerializeField]public Vector3 localScale;

    static VoxelSerializer instance = null; 
    /// <summary>
    /// Separate formatters for writing and reading, each made on first use with the same binder.
    /// </summary>
    static BinaryFormatter saveformatter;
    static BinaryFormatter bformatter;

    private VoxelSerializer()
    {
        // The path is cached by the first constructor to run; the static Save and Load build file
        // names from it.
        if (persistentDataPath == null)
        {
            persistentDataPath = Application.persistentDataPath;
        }
    }

    public VoxelSerializer(SerializationInfo info, StreamingContext ctxt)
    {
        if (persistentDataPath == null)
        {
            persistentDataPath = Application.persistentDataPath;
        }
        FastSerializer.SerializationReader reader = FastSerializer.SerializationReader.GetReader(info);
        try
        {
            // Reads must match GetObjectData's order field for field; a false flag leaves colors
            // null.
            bool DoColors = reader.ReadBoolean();
            int oneDLength = reader.ReadInt32();
            oneDMap = new float[oneDLength];
            if (DoColors)
            {
                colors = new Color[oneDLength];
            }

            for (int ii = 0; ii < oneDMap.Length; ++ii)
            {
                oneDMap[ii] = reader.ReadSingle();
                if (DoColors)
                {
                    // All four channels are overwritten, so the starting red never survives.
                    Color newC = Color.red;
                    newC.r = reader.ReadSingle();
                    newC.g = reader.ReadSingle();
                    newC.b = reader.ReadSingle();
                    newC.a = reader.ReadSingle();
                    colors[ii] = newC;
                }
            }

            position = new Vector3(
                reader.ReadSingle(),
                reader.ReadSingle(),
                reader.ReadSingle()
                );
            localScale = new Vector3(
                reader.ReadSingle(),
                reader.ReadSingle(),
                reader.ReadSingle()
                );
            dimensions = new Vector3(
                reader.ReadSingle(),
                reader.ReadSingle(),
                reader.ReadSingle()
                );
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.StackTrace + ", " + e.Message);
            // A part-read file is no load: without densities the caller gets nothing.
            oneDMap = null;
        }
    }

    public static VoxelSerializer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new VoxelSerializer();
            }
            return instance;
        }
    }

    /// <summary>
    /// Same z-fastest flattening as VoxelCellData; each row must match the first row's lengths.
    /// </summary>
    public void StoreDensityArray(float[][][] densityMap)
    {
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

    public void StoreColorArray(Color[][][] colorMap)
    {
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

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        FastSerializer.SerializationWriter writer = FastSerializer.SerializationWriter.GetWriter();
        // For n entries the stream holds the flag, the count, then n floats, or 5n with colours,
        // then 9 floats: 4096 coloured entries give 20480 + 9 floats. oneDMap must be set, and
        // colors, when present, needs at least as many entries.
        writer.Write(colors != null);
        writer.Write(oneDMap.Length);
        for (int ii = 0; ii < oneDMap.Length; ++ii)
        {
            writer.Write(oneDMap[ii]);
            if (colors != null)
            {
                Color col = colors[ii];
                writer.Write(col.r);
                writer.Write(col.g);
                writer.Write(col.b);
                writer.Write(col.a);
            }
        }

        writer.Write(position.x);
        writer.Write(position.y);
        writer.Write(position.z);
        writer.Write(localScale.x);
        writer.Write(localScale.y);
        writer.Write(localScale.z);
        writer.Write(dimensions.x);
        writer.Write(dimensions.y);
        writer.Write(dimensions.z);
        writer.AddToInfo(info);
    }

    /// <summary>
    /// FileMode.Create replaces an existing file of that name, and the stream is closed in finally
    /// even when the error is rethrown.
    /// </summary>
    public static void Save(VoxelSerializer data, string fileName)
    {
        fileName = persistentDataPath + "/" + fileName;
        System.IO.Stream myOut = null;
        try
        {
            myOut = System.IO.File.Open(fileName, FileMode.Create);
            if (saveformatter == null)
            {
                saveformatter = new BinaryFormatter();
                saveformatter.Binder = new VersionDeserializationBinder();
            }
            saveformatter.Serialize(myOut, data);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.StackTrace + ", " + e.Message);
            // The caller learns of the failed write, so it keeps the data.
            throw;
        }
        finally
        {
            if (myOut != null)
            {
                myOut.Close();
            }
        }
    }

    public static VoxelSerializer Load(string fileName, ref Vector3 position, ref Vector3 localScale)
    {
        if (Application.platform == RuntimePlatform.OSXWebPlayer ||
            Application.platform == RuntimePlatform.WindowsWebPlayer
            )
        {
            return null;
        }

        // Fetching Instance runs the private constructor on first use, which fills
        // persistentDataPath before the path below is built; on success the returned object is the
        // freshly deserialized one, not Instance.
        VoxelSerializer retVal = VoxelSerializer.Instance;
        System.IO.Stream fileIn = null;

        try
        {
            fileName = persistentDataPath + "/" + fileName;
            // A missing file returns null without logging.
            if (System.IO.File.Exists(fileName))
            {
                fileIn = System.IO.File.Open(fileName, FileMode.Open);
                if (bformatter == null)
                {
                    bformatter = new BinaryFormatter();
                    bformatter.Binder = new VersionDeserializationBinder();
                }
                // Position and scale are also handed back through the ref arguments.
                retVal = (VoxelSerializer)(bformatter.Deserialize(fileIn));
                position = retVal.position;
                localScale = retVal.localScale;
                fileIn.Close();
                return retVal;
            }
            else
            {
                return null;
            }
        }
        catch (System.IO.FileNotFoundException e)
        {
            Debug.LogWarning(e.StackTrace + ", " + e.Message);
        }
        catch (System.IO.EndOfStreamException eose)
        {
            Debug.LogWarning(eose.StackTrace + ", " + eose.Message);
        }
        catch (SerializationException se)
        {
            Debug.LogWarning(se.StackTrace + ", " + se.Message);
        }
        catch (UnauthorizedAccessException ue)
        {
            Debug.LogWarning(ue.StackTrace + ", " + ue.Message);
        }
        catch (IOException ioe)
        {
            Debug.LogWarning(ioe.StackTrace + ", " + ioe.Message);
        }
        // Reached only after one of the caught file or format errors, which is logged; other
        // exception types propagate to the caller. The stream, if opened, is closed and null
        // returned.
        if (fileIn != null)
        {
            fileIn.Close();
        }
        return null;
    }
}
