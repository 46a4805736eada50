/*
 * Reads and writes the game state as a binary-serialized file in Unity's persistent data folder,
 * keeping separate files for the full and demo builds.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;

public static class SaveLoadManager
{
	private static string filePath = Application.persistentDataPath + "/save.dat";
	private static string demoFilePath = Application.persistentDataPath + "/demosave.dat";
	
	// Change this to null all save data when the save data format is updated
	public static int VersionNumber = 5;
	
	public static GameState LoadGameState(bool isDemoVersion)
	{
		// A missing file for the requested build returns null instead of throwing.
		if( (!isDemoVersion && !File.Exists(filePath)) ||
		    (isDemoVersion && !File.Exists(demoFilePath)) )
		{
			return null;
		}
		
		BinaryFormatter formatter = new BinaryFormatter();
		FileStream file = isDemoVersion ? File.Open(demoFilePath, FileMode.Open) : File.Open(filePath, FileMode.Open);
		
		GameState gameState;
		try
		{
			// A file that fails to deserialize is logged and treated as absent, so the caller
			// receives null.
			gameState = (GameState)formatter.Deserialize(file);
		}
		catch( Exception e )
		{
			Debug.Log("Couldn't load corrupted save file");
			Debug.Log(e);
			file.Close();
			
			return null;
		}
		file.Close();
		
		// Guarantees callers get a usable empty generated-level dictionary and seed list when
		// neither was stored.
		if( gameState.GeneratedLevels == null || gameState.GeneratedLevels.Count == 0 )
		{
			gameState.GeneratedLevels = new Dictionary<int, LevelGenerator.LevelData>();
			gameState.RandomSeeds = new List<int>();
		}
		return gameState;
	}
	
	public static void SaveGameState(GameState gameState, bool isDemoVersion)
	{
		// Update the version number
		gameState.VersionNumber = VersionNumber;
		
		BinaryFormatter formatter = new BinaryFormatter();
		// File.Create overwrites any existing save, so each call replaces the whole file.
		FileStream file = isDemoVersion ? File.Create(demoFilePath) : File.Create(filePath);
		
		formatter.Serialize(file, gameState);
		file.Close();
	}
}
