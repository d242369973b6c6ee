/*
 * Holds one account's identity, progress, currency and ID counters, and writes a subset of them to
 * a binary stream. Save writes ID, login, rating, the four seeds, level, experience, gold and
 * crystals in a fixed order, and Load reads them back in that order with matching widths, so both
 * methods must change together. Fields such as Password, session timing and FBData are not written
 * by Save.
 */
using UnityEngine;

using System;
using System.IO;
using Shared;


public class AccountData : ISerializable
{
	public int ID = 0;
	public string Login = null;
	public string Password = null;
	
	public uint LockedUntil = 0;
	
	public int Rating = 0;
	
	public int Level = 1;
	
	public int TimeInGame = 0;
    public System.DateTime SessionStart = new System.DateTime();     
    private long SessionTime = 0;
    private bool IsPaused = false;
    
    
    public int ItemSeed = 0;
    public int StorageSeed = 0;
    public int SessionSeed = 0;
    public int TaskSeed = 0;
    
    public int Location = -1;
	
	public long Experience = 0;
    public long Gold = 0;
    public long Crystals = 0;
    
    private long SaveGold = 0;
    private long SaveCrystals = 0;
    
    public int Age = 0;
    public int Sex = 0;
    public string FBData = null;
    
    public int ExceptionCount = 0;
	
	public AccountData()
	{
		
	}
	
	/// <summary>
	/// ID, login, rating and the seeds are left as they are, so new IDs keep counting on after a
	/// reset.
	/// </summary>
	public void Reset()
	{
		Level = 1;
		Experience = 0;
        Gold = 0;
        Crystals = 0;
	}
	
	public static AccountData CreateNew()
	{
		AccountData NewAccount = new AccountData();
		
		return NewAccount;
	}
    
    /// <summary>
    /// The seed is incremented before it is returned, so a fresh account's first ID is 1.
    /// </summary>
    public int GetNewItemServerID()
    {
        return ++ItemSeed;
    }
     
     public int GetNewStorageServerID()
    {
        return ++StorageSeed;
    }
    
    public int GetNewSessionServerID()
    {
        return ++SessionSeed;
    }

    public int GetNewTaskServerID()
    {
        Debug.Log("New Task ID: " + (TaskSeed + 1));
        return ++TaskSeed;
    }
    
    public void Save(BinaryWriter Writer)
    {
    	// BinaryWriter cannot write a null string, so a null Login is saved as empty.
    	if (Login == null)
    		Login = string.Empty;

		Writer.Write(ID);
		Writer.Write(Login);

		Writer.Write(Rating);

		Writer.Write(ItemSeed);
		Writer.Write(StorageSeed);
		Writer.Write(SessionSeed);
		Writer.Write(TaskSeed);

		Writer.Write(Level);

		Writer.Write(Experience);

		Writer.Write(Gold);
		Writer.Write(Crystals);
	}
	
	public void Load(BinaryReader Reader)
	{
		ID = Reader.ReadInt32();		
		Login = Reader.ReadString();

		Rating = Reader.ReadInt32();

		ItemSeed = Reader.ReadInt32();
		StorageSeed = Reader.ReadInt32();
		SessionSeed = Reader.ReadInt32();
		TaskSeed = Reader.ReadInt32();

		Level = Reader.ReadInt32();
		// Int64 reads match the long fields written by Save.
		Experience = Reader.ReadInt64();

		Gold = Reader.ReadInt64();
		Crystals = Reader.ReadInt64();
    }
}
