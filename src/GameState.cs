/*
 * Holds saved game data: audio and language settings, camera position and size, progress per
 * constellation and per star, and generated levels keyed by seed. Progress reads and writes find a
 * constellation by name and then a star by name inside it; most use First, so an unknown name
 * throws InvalidOperationException. ProcessUpdate swaps in a new constellation array and carries
 * progress across, and AddLevel with GetLevelAtIndex keeps seeds in insertion order so levels can
 * be reached by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Runtime.Serialization;

[Serializable]
public class GameState
{
    public bool MusicEnabled = true;
    public bool SoundsEnabled = true;
    public int VersionNumber;
    public Constellation.ConstellationData[] Constellations;
    public float CameraX, CameraY, CameraZ, CameraSize;
    /// <summary>
    /// OptionalField lets data saved before this field existed still deserialize; the field then
    /// keeps its default of 0.
    /// </summary>
    [OptionalField(VersionAdded = 2)]
    public int LanguageIndex;
    /// <summary>
    /// As with LanguageIndex, older saved data leaves this at false.
    /// </summary>
    [OptionalField(VersionAdded = 3)]
    public bool InfoPanelShown;
    public Dictionary<int, LevelGenerator.LevelData> GeneratedLevels = new Dictionary<int, LevelGenerator.LevelData>();
    public List<int> RandomSeeds = new List<int>();


    public GameState()
    {}

    /// <summary>
    /// Unlike the other lookups, this returns null instead of throwing when no constellation has
    /// the name.
    /// </summary>
    public Constellation.ConstellationData GetConstellationData(string constellationName)
    {
        return Constellations.FirstOrDefault(constellationData => constellationData.ConstellationName == constellationName);
    }

    /// <summary>
    /// Only the position is stored here; CameraSize is assigned on its own.
    /// </summary>
    public void SetCameraPosition(Vector3 position)
    {
        CameraX = position.x;
        CameraY = position.y;
        CameraZ = position.z;
    }

    public Vector3 GetCameraPosition()
    {
        return new Vector3(CameraX, CameraY, CameraZ);
    }

    public bool GetCompletionStatus(Constellation constellation, ConstellationStar cs)
    {
        return Constellations.First(constellationData => constellationData.ConstellationName == constellation.name).Stars.First(star => star.StarName == cs.name).completed;
    }

    public bool GetCompletionStatus(string constellation, string starName)
    {
        return Constellations.First(constellationData => constellationData.ConstellationName == constellation).Stars.First(star => star.StarName == starName).completed;
    }

    public void SetCompleted(Constellation constellation, ConstellationStar cs)
    {
        Constellations.First(constellationData => constellationData.ConstellationName == constellation.name).Stars.First(star => star.StarName == cs.name).completed = true;
    }

    public void SetCompleted(Constellation constellation)
    {
        Constellations.First(constellationData => constellationData.ConstellationName == constellation.name).IsCompleted = true;
    }
    
    /// <summary>
    /// Unlock all constellations in the given array and optionally complete all levels in those constellations. 
    /// </summary>
    /// <param name="unlockedConstellations">Array of constellations that are to be unlocked</param>
    /// <param name="completeAllLevels">If true, set all levels of the constellations in the array to completed</param>
    public void UnlockConstellations(Constellation[] unlockedConstellations, bool completeAllLevels = false)
    {
        Array.ForEach(unlockedConstellations, constellation =>
        {
            // unlock the constellation
            var unlockedData = Constellations.First(constellationData =>
                constellationData.ConstellationName == constellation.gameObject.name);
            unlockedData.Unlocked = true;
            // Without completeAllLevels only the Unlocked flag changes, and star completion stays
            // as it was.
            if (!completeAllLevels)
                return;
            
            // complete all levels if needed
            foreach (var starData in unlockedData.Stars)
            {
                starData.completed = true;
            }
        });
    }
    
    /// <summary>
    /// Replaces the array, then uses Match to copy progress from each old entry onto the new entry
    /// with the same name. Old entries with no counterpart are dropped, and new entries with no old
    /// match keep the state they arrived with.
    /// </summary>
    public void ProcessUpdate(Constellation.ConstellationData[] updatedConstellations)
    {
        var oldConstellations = Constellations;
        Constellations = updatedConstellations;
        foreach (var oldData in oldConstellations)
        {
            var newData = Array.Find(Constellations, constellationData => constellationData.ConstellationName == oldData.ConstellationName);
            if (newData != null)
                newData.Match(oldData);
        }
    }

    public void AddLevel(int seed, LevelGenerator.LevelData levelData)
    {
        // A seed that was already added makes Dictionary.Add throw ArgumentException.
        RandomSeeds.Add(seed);
        GeneratedLevels.Add(seed, levelData);
    }

    /// <summary>
    /// RandomSeeds keeps the order in which levels were added, so index 0 is the first generated
    /// level; an index outside the list throws ArgumentOutOfRangeException.
    /// </summary>
    public LevelGenerator.LevelData GetLevelAtIndex(int index)
    {
        return GeneratedLevels[RandomSeeds[index]];
    }

}
