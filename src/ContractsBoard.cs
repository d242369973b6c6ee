/*
 * Keeps one ContractsBoardLocationData per location in TasksGeneratorSettingsReal.S.LocationsList.
 * The objects sit in a list, in settings order, and the same objects sit in a map keyed by
 * location ID. A cursor into the list picks the location that the properties and the indexer
 * expose, and SetLocation, SetNextLocation and SetPreviousLocation move that cursor. Task
 * operations find their location through the map by the task's own LocationID, and they log an
 * error when no entry matches. Reset, refresh, regenerate and clear-taken run over every location.
 * Save writes the version, the cursor, the count and then each ID with its data, and Load reads
 * them back in the same order.
 */
using Shared;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ContractsBoard : ISerializable
{
    #region SERIALIZATION

    /// <summary>
    /// Written as the first byte of Save's output, and Load reads it back so the stream stays
    /// aligned.
    /// </summary>
    private byte version = 0;

    #endregion

    #region VARs

    /// <summary>
    /// Position in locationContracts, not a location ID. The navigation methods and Load's range
    /// check keep it within [0, Count). The properties below assume at least one location exists,
    /// because indexing an empty List throws.
    /// </summary>
    private int locationIndex = 0;
    public Player player;

    /// <summary>
    /// The list and the map hold the same objects. The list gives the order for navigation and the
    /// map gives lookup by ID. A location ID repeated in LocationsList makes contractsMap.Add throw
    /// in the constructor.
    /// </summary>
    private List<ContractsBoardLocationData> locationContracts = new List<ContractsBoardLocationData>();
    private Dictionary<int, ContractsBoardLocationData> contractsMap = new Dictionary<int, ContractsBoardLocationData>();

    #endregion

    #region CONSTRUCTOR

    public ContractsBoard(Player player)
    {
        this.player = player;
        for (int i = 0, li = TasksGeneratorSettingsReal.S.LocationsList.Count; i < li; ++i)
        {
            int locationID = TasksGeneratorSettingsReal.S.LocationsList[i];
            var data = new ContractsBoardLocationData(player, locationID);
            locationContracts.Add(data);
            contractsMap.Add(locationID, data);
        }
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Limit of the contracts on the board of the current location.
    /// </summary>
    public int ContractsLimit
    {
        get
        {
            // This and the following members forward to the location the cursor selects, so their
            // values change after SetLocation or SetNextLocation.
            return locationContracts[locationIndex].ContractsLimit;
        }
    }

    public TaskData this[int index]
    {
        get
        {
            // The location data returns null for an index outside 0 to ContractsLimit - 1 instead
            // of throwing.
            return locationContracts[locationIndex][index];
        }
    }

    public int LocationID
    {
        get
        {
            return locationContracts[locationIndex].LocationID;
        }
    }

    public int TakenTasksCount
    {
        get
        {
            return locationContracts[locationIndex].TakenTasksCount;
        }
    }

    #endregion

    #region METHODS

    public void Reset()
    {
        // Moves the cursor back to the first location before emptying both task lists of every
        // location.
        locationIndex = 0;
        for (int i = 0, li = locationContracts.Count; i < li; ++i)
        {
            ContractsBoardLocationData locationData = locationContracts[i];
            locationData.Reset();
        }
    }

    /* ACTIONS */

    public void SetLocation(int locationID)
    {
        // Linear search by ID. When no location matches, the loop ends without a hit and the
        // cursor stays where it was.
        for (int i = 0, li = locationContracts.Count; i < li; ++i)
        {
            ContractsBoardLocationData locationData = locationContracts[i];
            if (locationData.LocationID == locationID)
            {
                locationIndex = i;
                break;
            }
        }
    }

    public void SetNextLocation()
    {
        // Wraps forward: with 3 locations, index 2 becomes 3, fails the bound, and resets to 0.
        locationIndex++;
        if (locationIndex >= locationContracts.Count)
        {
            locationIndex = 0;
        }
    }

    public void SetPreviousLocation()
    {
        // Wraps backward: with 3 locations, index 0 becomes -1 and is set to Count - 1 = 2.
        locationIndex--;
        if (locationIndex < 0)
        {
            locationIndex = locationContracts.Count - 1;
        }
    }

    public void TakeTask(TaskData task)
    {
        ContractsBoardLocationData locationContract = null;
        // Routes by the task's LocationID, not by the cursor, so a task can be taken for a
        // location that is not currently selected.
        if (!contractsMap.TryGetValue(task.LocationID, out locationContract))
        {
            Debug.LogError("FATAL error - can't take contract " + task + "!");
            return;
        }
        locationContract.TakeTask(task);
    }

    public void RefreshTasks()
    {
        foreach (var lc in locationContracts)
        {
            lc.RefreshTasks();
        }
    }

    public void RegenerateTasks()
    {
        foreach (var lc in locationContracts)
        {
            lc.RegenerateTasks();
        }
    }

    public void ClearTakenTasks()
    {
        for (int i = 0, li = locationContracts.Count; i < li; ++i)
        {
            ContractsBoardLocationData locationData = locationContracts[i];
            locationData.ClearTakenTasks();
        }
    }

    public void RegisterTakenTask(TaskData task)
    {
        ContractsBoardLocationData locationContract = null;
        if (!contractsMap.TryGetValue(task.LocationID, out locationContract))
        {
            Debug.LogError("FATAL error - can't register contract " + task + "!");
            return;
        }
        locationContract.RegisterTakenTask(task);
    }

    public void RemoveTakenTask(TaskData task)
    {
        ContractsBoardLocationData locationContract = null;
        if (!contractsMap.TryGetValue(task.LocationID, out locationContract))
        {
            Debug.LogError("FATAL error - can't remove taken contract " + task + "!");
            return;
        }
        locationContract.RemoveTakenTask(task);
    }

    public TaskData GetTaskDataByID(int id, int locationID)
    {
        ContractsBoardLocationData locationContract = null;
        // Returns null in two cases: the location is unknown, or the location has no task with
        // that ID.
        if (contractsMap.TryGetValue(locationID, out locationContract))
        {
            return locationContract.GetTaskByID(id);
        }
        return null;
    }

    #endregion

    #region ISerializable

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(locationIndex);
        writer.Write(contractsMap.Count);
        // Entries are written in dictionary enumeration order. Load does not depend on that order,
        // because it looks up each entry by its ID.
        foreach (var lc in contractsMap)
        {
            writer.Write(lc.Key);
            lc.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        locationIndex = reader.ReadInt32();

        // Guards against a stored cursor that no longer fits the current LocationsList. For
        // example, a saved 5 with only 4 locations becomes 0.
        if (locationIndex < 0 || locationIndex >= TasksGeneratorSettingsReal.S.LocationsList.Count)
        {
            locationIndex = 0;
        }
        int lcount = reader.ReadInt32();
        for (int i = 0; i < lcount; ++i)
        {
            int locationID = reader.ReadInt32();
            ContractsBoardLocationData locationContract = null;

            if (contractsMap.TryGetValue(locationID, out locationContract))
            {
                locationContract.Load(reader);
            }
            else
            {
                // A location ID that has no board entry is still read into a throwaway object, so
                // the reader moves past its bytes and the following locations stay aligned. The
                // data is then dropped.
                locationContract = new ContractsBoardLocationData(player, -1);
                locationContract.Load(reader);
            }
        }
    }

    #endregion
}
