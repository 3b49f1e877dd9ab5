/*
 * Keeps the camera at a fixed offset from the followed object and aims it at that object. Each
 * frame it casts a ray from the camera to the target and hides any SizeableWall in the way. It
 * also rotates the skybox over time and runs every rendered frame through a post-process material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
    public Vector3 offset;
    public GameObject follow;
    public Material postProcessShader;
    public float rotationSpeed;

    private SizeableWall[] allWalls;
    
    private void Start()
    {
        // The walls are collected once at start, so walls created later are never hidden or shown
        // again by this loop.
        allWalls = FindObjectsOfType<SizeableWall>();
    }

    private void Update()
    {
        RenderSettings.skybox.SetFloat("_Rotation", Time.time * rotationSpeed);
        
        transform.position = follow.transform.position + offset;
        transform.LookAt(follow.transform);
        
        Vector3 start = transform.position;
        Vector3 direction = (follow.transform.position - transform.position).normalized;
        // The ray length equals the camera-to-target distance, so only walls between the two are
        // hit and walls behind the target are not.
        RaycastHit[] hits = Physics.RaycastAll(start, direction,(transform.position - follow.transform.position).magnitude);
        
        List<SizeableWall> currentHit = new List<SizeableWall>();
        
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider)
            {
                // The wall's colliders sit on its children, so the wall is the collider's parent.
                SizeableWall wall = hit.collider.GetComponentInParent<SizeableWall>();

                if (wall)
                {
                    currentHit.Add(wall);
                }
            }
        }

        foreach (SizeableWall w in allWalls)
        {
            // Every known wall is set on every frame, so a wall that has stopped blocking the view
            // is shown again on the next frame.
            w.hidden = currentHit.Contains(w);
        }

    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, postProcessShader);
    }
}
