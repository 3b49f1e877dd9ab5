/*
 * Lays out a wall floorSize.x long and floorSize.y high, and runs in the editor as well as in
 * play. With a door, it uses a left and a right collider around the opening plus a lintel above
 * it; without one, a single solid collider covers the whole wall. When requiredTotems has entries,
 * hasDoor is recomputed each frame from whether every totem's source connection matches its wanted
 * state. The visible mesh is scaled to the wall, and its texture is tiled once per unit.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SizeableWall : SizeableFloor
{
    public BoxCollider leftWall;
    public BoxCollider rightWall;
    public BoxCollider topWall;
    public MeshRenderer meshRenderer;

    public GameObject doorHole;
    /// <summary>
    /// Callers clear this to make a solid wall. It is overwritten every frame whenever
    /// requiredTotems has entries.
    /// </summary>
    public bool hasDoor = true;
    public bool hidden;

    [System.Serializable]
    public struct TotemRequirement
    {
        public EnergyTotem totem;
        public bool on;
    }

    public TotemRequirement[] requiredTotems;

    void Update()
    {
        float doorPos = doorHole.transform.localPosition.x;

        // Check totem requirements
        if (requiredTotems.Length > 0)
        {
            bool allMet = true;
            foreach (var req in requiredTotems)
            {
                if (req.totem.ConnectedToSource() != req.on)
                {
                    allMet = false;
                    break;
                }
            }
            hasDoor = allMet;
        }

        if (hasDoor)
        {
            doorHole.SetActive(true);
            rightWall.gameObject.SetActive(true);
            topWall.gameObject.SetActive(true);

            // The left piece runs from the wall's left end to the left edge of a door opening
            // ROOM_SPACING wide, centred at the door's local x. The right piece fills what is
            // left. Example: for a length of 5 with the door at 0, the left piece is 0 - 0.5 + 2.5
            // = 2 and the right piece is 5 - 2 - 1 = 2.
            float leftDist = doorPos - RoomGenerator.ROOM_SPACING / 2 + floorSize.x / 2;

            leftWall.size = new Vector3(leftDist, floorSize.y, 0.1f);
            leftWall.center = new Vector3(leftWall.size.x / 2, leftWall.size.y / 2, 0.05f);

            Vector3 pos = leftWall.transform.localPosition;
            pos.x = -floorSize.x / 2;
            leftWall.transform.localPosition = pos;

            float rightDist = floorSize.x - leftDist - RoomGenerator.ROOM_SPACING;

            rightWall.size = new(rightDist, floorSize.y, 0.1f);
            rightWall.center = new Vector3(-rightWall.size.x / 2, rightWall.size.y / 2, 0.05f);

            pos = rightWall.transform.localPosition;
            pos.x = floorSize.x / 2;
            rightWall.transform.localPosition = pos;

            // The lintel spans the full length, running from height 1 to the top of the wall.
            topWall.size = new Vector3(floorSize.x, floorSize.y - 1, 0.1f);
            topWall.center = new Vector3(0, topWall.size.y / 2, 0.05f);

            topWall.transform.localPosition = new(0, 1, 0);
        }
        else
        {
            doorHole.SetActive(false);
            rightWall.gameObject.SetActive(false);
            topWall.gameObject.SetActive(false);

            Vector3 size = leftWall.size;
            size.x = floorSize.x;
            size.y = floorSize.y;
            leftWall.size = size;

            leftWall.center = new(0, floorSize.y / 2, 0.05f);

            Vector3 pos = leftWall.transform.localPosition;
            pos.x = 0;
            leftWall.transform.localPosition = pos;
        }

        meshRenderer.transform.localPosition = new(0, floorSize.y / 2, 0);
        meshRenderer.transform.localScale = new(floorSize.x, floorSize.y, 1);
        // The camera hides a wall that stands between it and its target.
        meshRenderer.enabled = !hidden;

        List<Material> mats = new();
        // In play mode, the per-renderer material instances are edited. In the editor, the shared
        // materials are used instead.
        if (Application.isPlaying)
        {
            meshRenderer.GetMaterials(mats);
        }
        else
        {
            meshRenderer.GetSharedMaterials(mats);
        }
        mats[0].SetTextureScale("_MainTex", floorSize);
    }

    /// <summary>
    /// Takes a world position. Update then reads the door's local x to place the opening along the
    /// wall.
    /// </summary>
    public void SetDoorLocation(Vector3 location)
    {
        doorHole.transform.position = location;
    }
}
