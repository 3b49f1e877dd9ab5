using UnityEngine;

/// <summary>
/// Also runs in the editor, so sprites face the camera while the scene is being edited.
/// </summary>
[ExecuteInEditMode]
public class BillboardFacer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Needs an object tagged MainCamera.
        transform.LookAt(Camera.main.transform.position, Vector3.up);
    }
}
