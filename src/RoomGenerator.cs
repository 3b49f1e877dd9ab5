/*
 * Builds a random floor plan once, on Awake. It starts from one 5 by 5 floor and grows rooms
 * breadth-first off each queued room's four sides, rejecting any room that would overlap a floor
 * already placed. Growth ends when the queue empties or more than MAX_ROOMS floors exist. Each
 * accepted room gets a bridge floor, 1 unit wide, across the gap, plus a pair of doored walls
 * facing each other. Room objects count doors per side, and a final pass puts a solid wall on
 * every side that has no door. previousRooms holds every placed floor for the overlap test, while
 * nextRooms is the work queue.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Door counts for the four sides of one floor. A non-zero count marks that side as used:
/// generation places no new room there, and the final pass puts no solid wall there.
/// </summary>
public class Room
{
    SizeableFloor floor;
    public int up;
    public int down;
    public int left;
    public int right;

    public Room(SizeableFloor floor, int up, int down, int left, int right)
    {
        this.floor = floor;
        this.up = up;
        this.down = down;
        this.left = left;
        this.right = right;
    }

    /// <summary>
    /// Starts with no doors on any side.
    /// </summary>
    public Room(SizeableFloor floor) : this (floor, 0, 0, 0, 0) { }
}

public class RoomGenerator : MonoBehaviour
{
    public GameObject floorPrefab;
    public GameObject wallPrefab;

    /// <summary>
    /// Generation stops once the placed-floor count goes past this. The floor that tipped it over
    /// is then removed, so at most this many rooms remain.
    /// </summary>
    public static readonly int MAX_ROOMS = 10;
    public static readonly int MIN_ROOMS = 5;
    /// <summary>
    /// This is the gap between neighbouring rooms, so it is also the length of every bridge.
    /// SizeableWall uses the same value as the width of the door opening.
    /// </summary>
    public static readonly float ROOM_SPACING = 1f;

    void Awake()
    {
        // Door counts per floor. An entry is created lazily for the queue head and at once for
        // each new child, so the overflow floor also lands here and must be removed later.
        Dictionary<SizeableFloor, Room> rooms = new();

        SizeableFloor startFloor = Instantiate(floorPrefab).GetComponent<SizeableFloor>();
        startFloor.floorSize = new(5, 5);

        List<SizeableFloor> nextRooms = new();
        nextRooms.Add(startFloor);

        List<SizeableFloor> previousRooms = new();
        previousRooms.Add(startFloor);

        // The queue is consumed at index 0, but a room leaves it only when it gains a child or has
        // no side left to grow from, so a room that gains none is otherwise retried on the next pass.
        while (nextRooms.Count > 0)
        {
            SizeableFloor floor = nextRooms[0];

            if (!rooms.ContainsKey(floor))
            {
                rooms[floor] = new(floor);
            }

            Room room = rooms[floor];
            // Read once per pass. SizeableFloor maps world x and z to the rect's x and y.
            Rect rectangle = floor.GetRect();

            bool stop = false;
            // Sides whose coin came up this pass; when all four did and no child was placed, every
            // side is doored or blocked, so the room leaves the queue instead of being retried forever.
            int tried = 0;

            for (int d = 0; d < 4; d++)
            {
                // Each side has an even chance of being tried this pass. A side that loses the
                // coin is not counted in tried.
                if (Random.value < .5f)
                {
                    tried++;
                    // The integer overload of Random.Range excludes its upper bound, so each side
                    // of a new room is 4 or 5 units long.
                    Rect newOne = new(0, 0, Random.Range(4, 6), Random.Range(4, 6));

                    // A side that already has a door is skipped, but it still counts in tried.
                    if (d == 0 && room.up > 0)
                        continue;
                    if (d == 1 && room.down > 0)
                        continue;
                    if (d == 2 && room.left > 0)
                        continue;
                    if (d == 3 && room.right > 0)
                        continue;

                    // Places the candidate just beyond the chosen side. Its centre sits half of
                    // both sizes plus ROOM_SPACING away, which leaves a gap of exactly
                    // ROOM_SPACING, and it is shifted sideways by up to 3. Example: for a 5 by 5
                    // room centred at (0,0) and a 4 by 4 candidate going up, the centre y is 2.5 +
                    // 2 + 1 = 5.5, so the gap runs from 2.5 to 3.5. Every half-size is at least 2
                    // and the shift is at most 3, so the two rooms' spans along the shared side
                    // always overlap by at least 1 unit.
                    switch (d)
                    {
                        case 0:
                            newOne.center = rectangle.center + new Vector2(Random.Range(-3f, 3f), (rectangle.height / 2) + (newOne.height / 2) + ROOM_SPACING);
                            break;
                        case 1:
                            newOne.center = rectangle.center - new Vector2(Random.Range(-3f, 3f), (rectangle.height / 2) + (newOne.height / 2) + ROOM_SPACING);
                            break;
                        case 2:
                            newOne.center = rectangle.center - new Vector2((rectangle.width / 2) + (newOne.width / 2) + ROOM_SPACING, Random.Range(-3f, 3f));
                            break;
                        case 3:
                            newOne.center = rectangle.center + new Vector2((rectangle.width / 2) + (newOne.width / 2) + ROOM_SPACING, Random.Range(-3f, 3f));
                            break;
                    }

                    bool overlaps = false;

                    // The candidate is tested against every floor placed so far, parent included.
                    // Bridges are not in previousRooms, so they never block a room.
                    foreach (SizeableFloor room2 in previousRooms)
                    {
                        Rect rectangle2 = room2.GetRect();

                        if (rectangle2.Overlaps(newOne))
                        {
                            overlaps = true;
                            break;
                        }
                    }

                    if (!overlaps)
                    {
                        SizeableFloor floor2 = Instantiate(floorPrefab).GetComponent<SizeableFloor>();
                        floor2.SetFromRect(newOne);

                        // Dequeues the parent as soon as it gains its first child; later children
                        // leave the queue as it is.
                        nextRooms.Remove(floor);
                        nextRooms.Add(floor2);
                        previousRooms.Add(floor2);

                        rooms[floor2] = new(floor2);

                        // This check comes before the bridge and walls are built. The floor that
                        // crosses the limit is therefore left bare and is deleted after the loop.
                        if (previousRooms.Count > MAX_ROOMS)
                        {
                            stop = true;
                            break;
                        }

                        // Along the direction of travel, the bridge spans the gap between the two
                        // facing edges. Across it, the bridge is 1 wide and is positioned in the
                        // block that follows.
                        Rect bridgeRect = new();
                        Vector2 bridgePos = new();

                        switch (d)
                        {
                            case 0:
                                // The bridge sits midway across the gap. In the example above, y =
                                // (2.5 + 3.5) / 2 = 3 and the height is 3.5 - 2.5 = 1. Both facing
                                // sides are then marked as doored.
                                bridgePos.y = (rectangle.yMax + newOne.yMin) / 2;
                                bridgeRect.height = newOne.yMin - rectangle.yMax;

                                room.up++;
                                rooms[floor2].down++;
                                break;
                            case 1:
                                bridgePos.y = (rectangle.yMin + newOne.yMax) / 2;
                                bridgeRect.height = rectangle.yMin - newOne.yMax;

                                room.down++;
                                rooms[floor2].up++;
                                break;
                            case 2:
                                bridgePos.x = (rectangle.xMin + newOne.xMax) / 2;
                                bridgeRect.width = rectangle.xMin - newOne.xMax;

                                room.left++;
                                rooms[floor2].right++;
                                break;
                            case 3:
                                bridgePos.x = (rectangle.xMax + newOne.xMin) / 2;
                                bridgeRect.width = newOne.xMin - rectangle.xMax;

                                room.right++;
                                rooms[floor2].left++;
                                break;
                        }

                        // Centres the bridge on the stretch of x that both rooms share. If the
                        // child reaches past the parent on both ends, that is the parent's centre.
                        // If the child lies inside the parent, it is the child's centre. Otherwise
                        // it is the middle of the overlap. Example: a parent spanning -2.5 to 2.5
                        // and a child spanning -4.5 to -0.5 give (-2.5 + -0.5) / 2 = -1.5.
                        if (d == 0 || d == 1)
                        {
                            bridgeRect.width = 1;

                            if (newOne.xMin < rectangle.xMin && newOne.xMax > rectangle.xMax)
                                bridgePos.x = rectangle.center.x;
                            if (newOne.xMin > rectangle.xMin && newOne.xMax < rectangle.xMax)
                                bridgePos.x = newOne.center.x;
                            if (newOne.xMin < rectangle.xMin && newOne.xMax < rectangle.xMax)
                                bridgePos.x = (rectangle.xMin + newOne.xMax) / 2;
                            if (newOne.xMin > rectangle.xMin && newOne.xMax > rectangle.xMax)
                                bridgePos.x = (rectangle.xMax + newOne.xMin) / 2;

                            bridgeRect.center = bridgePos;

                            // Each room gets a wall on its facing edge, centred on that edge and
                            // as long as that room's side. Its door is set at the end of the
                            // bridge that touches it. The second size component, 2, is the wall
                            // height.
                            if (d == 0)
                            {
                                SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall.transform.position = new(rectangle.center.x, 0, rectangle.yMax);
                                wall.SetDoorLocation(new(bridgeRect.center.x, 0, bridgeRect.yMin));
                                wall.floorSize.Set(floor.floorSize.x, 2);

                                SizeableWall wall2 = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall2.transform.position = new(newOne.center.x, 0, newOne.yMin);
                                wall2.SetDoorLocation(new(bridgeRect.center.x, 0, bridgeRect.yMax));
                                wall2.floorSize.Set(newOne.size.x, 2);
                            }
                            else
                            {
                                SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall.transform.position = new(rectangle.center.x, 0, rectangle.yMin);
                                wall.SetDoorLocation(new(bridgeRect.center.x, 0, bridgeRect.yMax));
                                wall.floorSize.Set(floor.floorSize.x, 2);

                                SizeableWall wall2 = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall2.transform.position = new(newOne.center.x, 0, newOne.yMax);
                                wall2.SetDoorLocation(new(bridgeRect.center.x, 0, bridgeRect.yMin));
                                wall2.floorSize.Set(newOne.size.x, 2);
                            }
                        }
                        else
                        {
                            // Mirrors the vertical case with x and y swapped. These walls are
                            // turned 90 degrees about the vertical axis so that they run along z.
                            bridgeRect.height = 1;

                            if (newOne.yMin < rectangle.yMin && newOne.yMax > rectangle.yMax)
                                bridgePos.y = rectangle.center.y;
                            if (newOne.yMin > rectangle.yMin && newOne.yMax < rectangle.yMax)
                                bridgePos.y = newOne.center.y;
                            if (newOne.yMin < rectangle.yMin && newOne.yMax < rectangle.yMax)
                                bridgePos.y = (rectangle.yMin + newOne.yMax) / 2;
                            if (newOne.yMin > rectangle.yMin && newOne.yMax > rectangle.yMax)
                                bridgePos.y = (rectangle.yMax + newOne.yMin) / 2;

                            bridgeRect.center = bridgePos;

                            if (d == 2)
                            {
                                SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall.transform.rotation = Quaternion.Euler(0, 90, 0);
                                wall.transform.position = new(rectangle.xMin, 0, rectangle.center.y);
                                wall.SetDoorLocation(new(bridgeRect.xMax, 0, bridgeRect.center.y));
                                wall.floorSize.Set(floor.floorSize.y, 2);

                                SizeableWall wall2 = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall2.transform.rotation = Quaternion.Euler(0, 90, 0);
                                wall2.transform.position = new(newOne.xMax, 0, newOne.center.y);
                                wall2.SetDoorLocation(new(bridgeRect.xMin, 0, bridgeRect.center.y));
                                wall2.floorSize.Set(newOne.size.y, 2);
                            }
                            else
                            {
                                SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall.transform.rotation = Quaternion.Euler(0, 90, 0);
                                wall.transform.position = new(rectangle.xMax, 0, rectangle.center.y);
                                wall.SetDoorLocation(new(bridgeRect.xMin, 0, bridgeRect.center.y));
                                wall.floorSize.Set(floor.floorSize.y, 2);

                                SizeableWall wall2 = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                                wall2.transform.rotation = Quaternion.Euler(0, 90, 0);
                                wall2.transform.position = new(newOne.xMin, 0, newOne.center.y);
                                wall2.SetDoorLocation(new(bridgeRect.xMax, 0, bridgeRect.center.y));
                                wall2.floorSize.Set(newOne.size.y, 2);
                            }
                        }

                        // The bridge is a plain floor with no Room entry. It therefore gets no
                        // closing walls in the final pass and is never part of the overlap test.
                        GameObject bridgeObject = Instantiate(floorPrefab);
                        bridgeObject.name = "Bridge";
                        bridgeObject.GetComponent<SizeableFloor>().SetFromRect(bridgeRect);
                    }
                }
            }

            if (tried == 4)
                nextRooms.Remove(floor);

            if (stop)
            {
                // Ends the whole generation, not just the current pass.
                break;
            }
        }

        // Drops the room created at the MAX_ROOMS overrun, which has no bridge or walls; a queue that
        // ran out first left no such room.
        if (previousRooms.Count > MAX_ROOMS)
        {
            rooms.Remove(previousRooms[previousRooms.Count - 1]);
            Destroy(previousRooms[previousRooms.Count - 1].gameObject);
            previousRooms.RemoveAt(previousRooms.Count - 1);
        }

        // Every side with no door gets a doorless wall along its full length, positioned and
        // rotated like the doored walls above.
        foreach (SizeableFloor floor in rooms.Keys)
        {
            // Unity's overloaded null check also treats a destroyed floor as null, so any such
            // entry is skipped.
            if (floor != null)
            {
                Room room = rooms[floor];
                Rect rect = floor.GetRect();

                if (room.up == 0)
                {
                    SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                    wall.hasDoor = false;
                    wall.transform.position = new(rect.center.x, 0, rect.yMax);
                    wall.floorSize.Set(rect.size.x, 2);
                }
                if (room.down == 0)
                {
                    SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                    wall.hasDoor = false;
                    wall.transform.position = new(rect.center.x, 0, rect.yMin);
                    wall.floorSize.Set(rect.size.x, 2);
                }
                if (room.left == 0)
                {
                    SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                    wall.hasDoor = false;
                    wall.transform.position = new(rect.xMin, 0, rect.center.y);
                    wall.transform.rotation = Quaternion.Euler(0, 90, 0);
                    wall.floorSize.Set(rect.size.y, 2);
                }
                if (room.right == 0)
                {
                    SizeableWall wall = Instantiate(wallPrefab).GetComponent<SizeableWall>();
                    wall.hasDoor = false;
                    wall.transform.position = new(rect.xMax, 0, rect.center.y);
                    wall.transform.rotation = Quaternion.Euler(0, 90, 0);
                    wall.floorSize.Set(rect.size.y, 2);
                }
            }
        }
    }

    void Update()
    {
        
    }
}
