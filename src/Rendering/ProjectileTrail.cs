/*
 * Draws a line through the positions the projectile's move path recorded within the last trailTime
 * seconds, newest first, and clears the line when there is no path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Rendering
{
    [RequireComponent(typeof(LineRenderer))]
    public class ProjectileTrail : MonoBehaviour
    {
    	public Projectile projectile;
    	public float      trailTime = 2;

    	public LineRenderer line { get; private set; }

        float atTime;

    	void Awake()
    	{
    		line = GetComponent<LineRenderer>();
    	}

    	void Update()
    	{
    		if (projectile.movePath == null)
    		{
    			line.positionCount = 0;
    			line.SetPositions(new Vector3[0]);
    			return;
    		}

    		var positions = new List<Vector3>();

    		var index  = projectile.movePath.history.Count - 1;
    		var timeAt = projectile.movePath.history[index].time;
            
    			// Once the path is complete, the window's end keeps advancing by World.deltaTime
    			// past the last recorded time, so the trail shortens and vanishes: with a last
    			// point at time 5 and trailTime 2, the line is empty about two seconds later.
    			if (projectile.movePath.isCompleted)
    			{
                    // keep moving it
    				timeAt = Mathf.Max(timeAt, atTime);
    				atTime = timeAt + World.deltaTime;
    			}

    		var endTime = timeAt - trailTime;
    		while (index >= 0 && projectile.movePath.history[index].time > endTime)
    		{
    			positions.Add(projectile.movePath.history[index].position);
    			index--;
    		}

    		line.positionCount = positions.Count;
    		line.SetPositions(positions.ToArray());
    	}
    }
}
