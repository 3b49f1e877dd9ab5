/*
 * Door interactable whose Open call eases its child object to 90° on Z; nothing here closes it
 * again.
 */
using UnityEngine;

public class LockedDoor : Interactable
{
    public GameObject doorObject;
    private bool open;
    public float rotZ;

    public void Open()
    {
        open = true;
    }

    private void Update()
    {
        rotZ += ((open?90:0) - rotZ) / 10f * Time.deltaTime * 60f;
        doorObject.transform.localRotation = Quaternion.Euler(0f,0f,rotZ);
    }
}
