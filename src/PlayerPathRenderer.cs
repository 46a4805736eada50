/*
 * Draws a recorded player path as one line per teleport-separated segment and converts paths to
 * and from a flat serializable form. A PlayerPath collects positions and teleport indices as the
 * ball moves, and RenderPath maps each segment onto its own pooled LineRenderer. PlayerPathData
 * stores each point as three floats so a path can be saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerPathRenderer : MonoBehaviour
{
	public GameObject LineRendererPrefab;

	/// <summary>
	/// Pool of line renderers, one per path segment; it only grows, and surplus entries are
	/// disabled rather than destroyed.
	/// </summary>
	private List<LineRenderer> _lineRenderers = new List<LineRenderer>();	
	private Color currentColor = Color.white;

	void Awake()
	{
		_lineRenderers.Add(createLineRenderer());
	}

	public void RenderPath(PlayerPath path, Color color)
	{
		// A path with N teleport indices has N+1 segments, so the pool is grown until it holds at
		// least that many renderers.
		while( path.TeleportIndices.Count >= _lineRenderers.Count )
		{
			_lineRenderers.Add(createLineRenderer());
		}
		
		// Renderer colors are rewritten only when some channel differs from the color last
		// applied.
		if( color.a != currentColor.a ||
			color.r != currentColor.r ||
			color.g != currentColor.g ||
			color.b != currentColor.b )
		{
			currentColor = color;
			UpdateRendererColors();
		}

		int pathIndex = 0;
		int numTeleportSegments = path.TeleportIndices.Count;
		for( int segmentIndex = 0; segmentIndex <= numTeleportSegments; segmentIndex++ )
		{
			int endIndex;
			if( segmentIndex < numTeleportSegments )
			{
				// A teleport index marks the last point before the jump, so the segment ends just
				// after it; with PathLength 10 and teleports [3], segment 0 draws points 0 to 3.
				endIndex = path.TeleportIndices[segmentIndex] + 1;
			}
			else
			{
				endIndex = path.PathLength;
			}
			int startIndex = pathIndex;
			
			int lineNumPoints = endIndex - startIndex;
			
			_lineRenderers[segmentIndex].enabled = true;
			_lineRenderers[segmentIndex].positionCount = lineNumPoints;

			// Rendering the lines in reverse order with index 0 is needed,
			// because the lines appear to flicker if the first point is
			// frequently changing.
			for( ; pathIndex < endIndex; pathIndex++ )
			{
				// The newest point in a segment goes to renderer index 0, so points are written
				// from the back of the renderer's array.
				_lineRenderers[segmentIndex].SetPosition(lineNumPoints - (pathIndex - startIndex) - 1, path.Positions[pathIndex]);
			}
			
			// Skips the point right after each teleport index; in the example above, segment 1
			// starts at point 5 and point 4 is not drawn.
			pathIndex++;
		}
		
		// Renderers left over from a longer earlier path are hidden so their old lines do not stay
		// on screen.
		if( path.TeleportIndices.Count + 1 < _lineRenderers.Count )
		{
			// If there are more lines than needed, hide them.
			for( int i = path.TeleportIndices.Count + 1; i < _lineRenderers.Count; i++ )
			{
				_lineRenderers[i].enabled = false;
			}
		}
	}
	
	void UpdateRendererColors()
	{
		foreach( LineRenderer renderer in _lineRenderers )
		{
			renderer.startColor = currentColor;
			renderer.endColor = currentColor;
		}
	}
	
	public void HideLines()
	{
		foreach( LineRenderer renderer in _lineRenderers )
		{
			renderer.enabled = false;
		}
	}
	
	LineRenderer createLineRenderer()
	{
		LineRenderer renderer = Instantiate(LineRendererPrefab, transform).GetComponent<LineRenderer>();
		renderer.sortingLayerName = "Foreground";
		renderer.sortingOrder = 10;
		renderer.startColor = currentColor;
		renderer.endColor = currentColor;

		// Rescale the texture based on the line width. Otherwise, the player
		// segment and the ghost segment will not appear to be the same
		// size
		renderer.materials[0].mainTextureScale = new Vector2(1.0f / renderer.startWidth, 1);
		
		return renderer;
	}
	
	/// <summary>
	/// Fixed-capacity path buffer: Positions is allocated once and PathLength counts how many
	/// entries are in use.
	/// </summary>
	public class PlayerPath
	{
		public Vector3[] Positions;
		public int PathLength;
		public List<int> TeleportIndices = new List<int>();
		
		public PlayerPath( int length )
		{
			Positions = new Vector3[length];
		}

		public PlayerPath( PlayerPathData data )
		{
			PathLength = data.Positions.Length / 3;
			Positions = new Vector3[PathLength];
			for( int i = 0; i < PathLength; i++ )
			{
				Positions[i] = new Vector3(data.Positions[i * 3],
				                           data.Positions[i * 3 + 1],
				                           data.Positions[i * 3 + 2]);
			}
			
			foreach( int index in data.TeleportIndices )
			{
				TeleportIndices.Add(index);
			}
		}
		
		public void AddPosition(Vector3 position)
		{
			// Writing past the array's length throws, so the buffer must be created large enough
			// for the longest path recorded.
			Positions[PathLength++] = position;
		}
		
		public void AddTeleporterHit()
		{
			// Records the most recently added point as the last one before a teleport, so call it
			// after AddPosition for that frame.
			TeleportIndices.Add(PathLength - 1);
		}

		public PlayerPathData GetPathData()
		{
			return new PlayerPathData(this);
		}
		
		public void ClearPath()
		{
			// Positions are kept and later overwritten, which lets one buffer be reused between
			// shots.
			PathLength = 0;
			TeleportIndices.Clear();
		}
	}
	
	[System.Serializable]
	public class PlayerPathData
	{
		public float[] Positions;
		public int[] TeleportIndices;
		
		public PlayerPathData() {}

		public PlayerPathData( PlayerPath path )
		{
			// Three floats per used point, so two points give an array of length 6.
			Positions = new float[path.PathLength * 3];
			TeleportIndices = new int[path.TeleportIndices.Count];
			
			for( int i = 0; i < path.PathLength; i++ )
			{
				Vector3 pos = path.Positions[i];
				Positions[i * 3] = pos.x;
				Positions[i * 3 + 1] = pos.y;
				Positions[i * 3 + 2] = pos.z;
			}
			
			int teleportIndex = 0;
			foreach( int ind in path.TeleportIndices )
			{
				TeleportIndices[teleportIndex++] = ind;
			}
		}
	}
}
