/*
 * Caches this renderer's materials at Start, then every frame writes fixed shader values
 * (multiplier 3, a red tint, a camera position and a use flag of 1) to the first material.
 */
using UnityEngine;

public class ChangeMaterialProperties : MonoBehaviour
{
    private Material[] materials;

    // Use this for initialization
    void Start()
    {
        // Renderer.materials hands back per-renderer instances, so the edits in Update change only
        // this object's look.
        materials = GetComponent<Renderer>().materials;
    }

    // Update is called once per frame
    void Update()
    {

        materials[0].SetFloat("_Color_Multiplier", 3.0f);
        materials[0].SetColor("_Color_Tint", new Color(1.0f, 0.0f, 0.0f, 1.0f));
        materials[0].SetVector("_Camera_Position", new Vector3(1f, 3f,5f));
        materials[0].SetInt("_Use_Camera_Position", 1);
    }
}
