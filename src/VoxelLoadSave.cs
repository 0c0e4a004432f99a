/*
 * Adds two on-screen buttons for a SavableTerrain on the same object: Save runs the terrain's Save
 * on a new thread and shows "Saving..." until that thread ends, and Clear Files deletes the active
 * scene's saved files.
 */
using UnityEngine;
using System.Threading;
using System.IO;

/// <summary>
/// Attach following script to a gameobject that has a SavableTerrain Component.
/// 
/// Since objects cannot be continuously serialized and de-serialized (without
/// significant delay), this gives the user the option of writing the object to 
/// disk.  It also recoups some of the lost resources of geometry being generated
/// when an object is visible for the first time.
/// </summary>
public class VoxelLoadSave : MonoBehaviour
{
    Thread saveThread;
    SavableTerrain theWorld;

    void Start()
    {
        if (Application.platform == RuntimePlatform.OSXWebPlayer ||
            Application.platform == RuntimePlatform.WindowsWebPlayer
            )
        {
            // Destroy takes effect later in the frame, so Start still runs the lookup below.
            Destroy(this);
        }

        theWorld = GetComponent<SavableTerrain>();
        if (theWorld == null)
        {
            Destroy(this);
        }
    }

    void OnGUI()
    {
        // A new save can start only when this component's last save thread has ended, so its saves
        // never overlap.
        if (saveThread == null || !saveThread.IsAlive)
        {
            if (GUI.Button(new Rect(8, Screen.height - 80, 128, 32), "Save"))
            {
                saveThread = new Thread(theWorld.Save);
                saveThread.Start();
                while (saveThread.ThreadState == ThreadState.Unstarted) ;
            }
        }
        else
        {
            GUI.Label(new Rect(8, Screen.height - 80, 128, 32), "Saving...");
        }

        if (GUI.Button(new Rect(8, Screen.height - 40, 128, 32), "Clear Files"))
        {
            // The pattern matches every file whose name begins with the scene name: for a scene
            // "Forest" it also deletes "ForestCave.dat".
            string[] names 
                = Directory.GetFiles(
                        Application.persistentDataPath, 
                        UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "*.*");

            foreach (string name in names)
            {
                File.Delete(name);
            }
        }
    }

    /// <summary>
    /// Same deletion as the button, callable without an instance.
    /// </summary>
    public static void ClearAllFiles()
    {
        string[] names
            = Directory.GetFiles(
                    Application.persistentDataPath,
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "*.*");

        foreach (string name in names)
        {
            File.Delete(name);
        }
    }
}
