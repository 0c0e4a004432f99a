// Stands in for the FPS kit's one-shot sound helper: plays a clip at a point from a temporary AudioSource.
using UnityEngine;

public static class PlayAudioAtPos
{
    public static AudioSource PlayClipAt(AudioClip clip, Vector3 pos, float vol, float pitch, float spatialBlend, float minDist, float maxDist)
    {
        GameObject tempGO = new GameObject("One shot audio");
        tempGO.transform.position = pos;
        AudioSource aSource = tempGO.AddComponent<AudioSource>();
        aSource.clip = clip;
        aSource.volume = vol;
        aSource.pitch = pitch;
        aSource.spatialBlend = spatialBlend;
        aSource.minDistance = minDist;
        aSource.maxDistance = maxDist;
        aSource.Play();
        Debug.Log("Playing " + clip.name + " at " + pos);
        // The object goes once the clip has played through at this pitch.
        Object.Destroy(tempGO, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        return aSource;
    }
}
