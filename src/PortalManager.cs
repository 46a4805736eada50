/// <summary>
/// Gives each child portal pair a background color from the colors array, applying it to every
/// Teleporter found under that pair.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class PortalManager : UnityEngine.MonoBehaviour
{
	public UnityEngine.Color[] colors;
	
	// Start is called before the first frame update
	void Start()
	{
		int portalPairIndex = 0;
		foreach (UnityEngine.Transform portalPair in transform)
		{
			// Logs once when the pair count first exceeds the color count; colors then repeat
			// through the modulo.
			if (portalPairIndex == colors.Length)
			{
				UnityEngine.Debug.LogError("too many portal pairs. colors wont be unique until more " +
					"colors are defined in portal manager.");
			}
			
			var teleporters = portalPair.GetComponentsInChildren<Teleporter>();
			
			foreach (var teleporter in teleporters)
			{
				teleporter.SetBackgroundColor(colors[portalPairIndex % colors.Length]);
			}
			
			portalPairIndex++;
		}
	}
}
