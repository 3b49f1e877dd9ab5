/*
 * Builds a power network between nearby totems on every frame and draws a line for each powered
 * link. A totem links to another within rayRadius when a masked raycast between their line points
 * hits nothing; a blocked ray records its hit point as an interrupted flow instead. A totem is on
 * when a breadth-first search over the links reaches a source, and its animator shows "On" for
 * sources and powered totems alike. Line renderers are pooled in allLines: reused by index, grown
 * when more are needed and trimmed from the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnergyTotem : MonoBehaviour
{
    public Animator animator;
    public bool source;
    
    private List<EnergyTotem> connections;
    public float rayRadius = 2f;
    private bool on;
    
    public GameObject linePoint, linePrefab;
    private List<LineRenderer> allLines;

    public LayerMask raycastLayerMask;

    private List<Vector3> interruptedFlows;
    
    private void Start()
    {
        connections = new List<EnergyTotem>();
        allLines = new List<LineRenderer>();
        interruptedFlows = new List<Vector3>();
    }

    private void Update()
    {
        connections.Clear();
        interruptedFlows.Clear();
        
        // Every totem in the scene is searched on every frame, and because totems run Update in
        // their own order, the other totems' connections and on values read here can date from the
        // previous frame.
        foreach (EnergyTotem t in FindObjectsOfType<EnergyTotem>())
        {
            if (t != this)
            {
                if ((t.transform.position - transform.position).magnitude < rayRadius)
                {
                    // The range test uses the totems' positions, but the ray runs between their
                    // line points and stops at their distance, so only obstacles between the two
                    // points block the link.
                    if (!Physics.Raycast(linePoint.transform.position,
                        t.linePoint.transform.position - linePoint.transform.position,
                        out RaycastHit hit,
                        (t.linePoint.transform.position - linePoint.transform.position).magnitude,
                        raycastLayerMask))
                    {
                        connections.Add(t);
                    }
                    else
                    {
                        interruptedFlows.Add(hit.point);
                    }
                }
            }
        }

        on = ConnectedToSource();
        animator.SetBool("On", source || on);

        int realConnections = 0;
        
        foreach (EnergyTotem t in connections)
        {
            // Only links to totems that are on themselves get a line, and a link where both ends
            // are on is drawn by both totems.
            if (t.on)
            {
                realConnections++;

                if (allLines.Count<realConnections)
                {
                    allLines.Add(Instantiate(linePrefab).GetComponent<LineRenderer>());
                }
                
                allLines[realConnections-1].SetPositions(new []{linePoint.transform.position, t.linePoint.transform.position});
            }
        }

        int realFlows = 0;

        // Interrupted flows are drawn only while this totem is powered, and their lines come after
        // the connection lines in the pool.
        if (on || source)
        {
            foreach (Vector3 v in interruptedFlows)
            {
                realFlows++;

                if (allLines.Count < realConnections + realFlows)
                {
                    allLines.Add(Instantiate(linePrefab).GetComponent<LineRenderer>());
                }
                
                allLines[realConnections+realFlows-1].SetPositions(new []{linePoint.transform.position, v});
            }
        }

        // Removes pooled lines left over from an earlier frame; for example, three lines last
        // frame and one now destroys two.
        while (allLines.Count > realConnections + realFlows)
        {
            Destroy(allLines[allLines.Count-1].gameObject);
            allLines.RemoveAt(allLines.Count-1);
        }
    }

    /// <summary>
    /// Breadth-first search that starts from this totem's own connections and returns true as soon
    /// as any reached totem is a source; the starting totem's own source flag is not checked here.
    /// </summary>
    public bool ConnectedToSource()
    {
        List<EnergyTotem> toVisit = new List<EnergyTotem>();
        List<EnergyTotem> visited = new List<EnergyTotem>();

        toVisit.Add(this);

        while (toVisit.Count > 0)
        {
            foreach (EnergyTotem connection in toVisit[0].connections)
            {
                if (connection.source)
                    return true;

                if (!visited.Contains(connection) && !toVisit.Contains(connection))
                {
                    toVisit.Add(connection);
                }
            }
            
            visited.Add(toVisit[0]);
            toVisit.RemoveAt(0);
        }
        
        return false;
    }
}
