/*
 * Keeps a floor's sprite and box collider sized to floorSize every frame. It also exposes the
 * floor's footprint as a Rect in the world x/z plane, which room generation reads and writes.
 */
using UnityEngine;

public class SizeableFloor : MonoBehaviour
{
    protected SpriteRenderer sr;
    BoxCollider collider;

    public Vector2 floorSize;

    Rect rect;

    protected void Start()
    {
        rect = new();
        rect.center = new(transform.position.x, transform.position.z);
        rect.size = floorSize;
    }

    void Update()
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        if (collider == null)
        {
            collider = GetComponent<BoxCollider>();
        }

        sr.size = floorSize;

        Vector3 colliderSize = collider.size;
        colliderSize.x = floorSize.x;
        colliderSize.y = floorSize.y;
        collider.size = colliderSize;
    }

    /// <summary>
    /// Rebuilt from the current position and floorSize on every call, so any moves or resizes since
    /// SetFromRect are reflected. World z becomes the rect's y.
    /// </summary>
    public Rect GetRect()
    {
        rect.size = floorSize;
        rect.center = new(transform.position.x, transform.position.z);
        return rect;
    }

    public void SetFromRect(Rect rect)
    {
        floorSize = rect.size;
        transform.position = new(rect.center.x, 0, rect.center.y);
        this.rect = rect;
    }
}
