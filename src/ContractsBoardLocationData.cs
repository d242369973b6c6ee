/*
 * Holds one location's board as two lists, taken tasks and generated tasks, and the indexer shows
 * them as one sequence of ContractsLimit slots with the taken tasks first. generateTasks reads the
 * limit from TasksGenerator and tops up generated tasks until taken plus generated reaches it.
 * RefreshTasks also replaces generated tasks whose board expiration is past server time. Taking a
 * task moves it from the generated list to the taken list, and removing a taken task triggers a
 * top-up. Save writes only the generated tasks, and RegisterTakenTask adds taken tasks without
 * touching the generated list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// This class contains the taken and generated tasks of one location.
/// </summary>
public class ContractsBoardLocationData : Shared.ISerializable
{
    #region SERIALIZATION

    private byte version = 0;

    #endregion

    #region VARs

    public int LocationID;
    public Player player;

    private BetterList<TaskData> takenTasksList = new BetterList<TaskData>();
    private BetterList<TaskData> generatedTasksList = new BetterList<TaskData>();

    #endregion

    #region CONSTRUCTOR

    public ContractsBoardLocationData(Player player, int locationID)
    {
        this.LocationID = locationID;
        this.player = player;
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Limit of the contracts on the board.
    /// </summary>
    public int ContractsLimit
    {
        // Stays 0 until generateTasks or Load sets it, so before then the indexer returns null for
        // every index.
        get;
        private set;
    }

    public TaskData this[int index]
    {
        get
        {
            if (index < 0 || index >= ContractsLimit)
            {
                return null;
            }

            // Example: with limit 5 and 2 taken tasks, indexes 0 and 1 read the taken list, and
            // indexes 2 to 4 read generated slots 0 to 2.
            return index < takenTasksList.size ? takenTasksList.buffer[index] : generatedTasksList.buffer[index - takenTasksList.size];
        }
    }

    public int TakenTasksCount
    {
        get
        {
            return takenTasksList.size;
        }
    }

    #endregion

    #region METHODS

    public void Reset()
    {
        takenTasksList.Clear();
        generatedTasksList.Clear();
    }

    /* LOOKUP */

    public TaskData GetTaskByID(int id)
    {
        // Taken tasks are searched first, so when a ServerID appears in both lists the taken copy
        // is returned.
        for (int i = 0; i < takenTasksList.size; ++i)
        {
            if (takenTasksList[i].ServerID == id)
            {
                return takenTasksList[i];
            }
        }

        for (int i = 0; i < generatedTasksList.size; ++i)
        {
            if (generatedTasksList[i].ServerID == id)
            {
                return generatedTasksList[i];
            }
        }

        return null;
    }

    private void generateTasks()
    {
        ContractsLimit = TasksGenerator.GetContractsLimit(this.player);
        // Example: with limit 5, 2 taken and 1 generated, the loop adds 2 tasks, bringing the
        // generated list to 3. When the generated list already exceeds the room, for example after
        // the limit drops, nothing is removed.
        while (generatedTasksList.size < ContractsLimit - takenTasksList.size)
        {
            TaskData data = TasksGenerator.GenerateTask(player, LocationID);
            generatedTasksList.Add(data);
        }
    }

    /* ACTIONS */

    public void TakeTask(TaskData task)
    {
        // No top-up happens here: the task only moves between the lists, so taken plus generated
        // keeps the same count.
        takenTasksList.Add(task);
        generatedTasksList.Remove(task);
    }

    public void RefreshTasks()
    {
        // Tops up first so the limit is current. The loop bound is read after the top-up, so new
        // tasks are also checked. Expired tasks are replaced in their own slot, so the other tasks
        // keep their board positions.
        generateTasks();
        for (int i = 0, li = generatedTasksList.size; i < li; ++i)
        {
            TaskData task = generatedTasksList.buffer[i];
            if (Shared.ServerTime.S.DateTime > task.ContractBoardExpirationDate)
            {
                TaskData data = TasksGenerator.GenerateTask(player, LocationID);
                generatedTasksList.buffer[i] = data;
            }
        }
    }

    /// <summary>
    /// Sets new tasks.
    /// </summary>
    public void RegenerateTasks()
    {
        // Drops every generated task and builds a fresh set sized to the limit minus the taken
        // count. Taken tasks stay.
        generatedTasksList.Clear();
        generateTasks();
    }

    /// <summary>
    /// All taken tasks are removed from here.
    /// </summary>
    public void ClearTakenTasks()
    {
        takenTasksList.Clear();
    }

    public void RegisterTakenTask(TaskData task)
    {
        takenTasksList.Add(task);
    }

    public void RemoveTakenTask(TaskData task)
    {
        takenTasksList.Remove(task);
        // Removing a taken task frees a slot, and the top-up fills it with a new generated task.
        generateTasks();
    }

    #endregion

    #region ISerializable

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        // Only generated tasks are written. Taken tasks and ContractsLimit are not part of this
        // layout.
        writer.Write(generatedTasksList.size);
        for (int i = 0; i < generatedTasksList.size; ++i)
        {
            generatedTasksList[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        generatedTasksList.Clear();

        int count = reader.ReadInt32();
        // The limit is recomputed at load time. Every saved task is read, so the stream stays
        // aligned, but only those that fit are kept. Example: with limit 4, 1 taken task and 5
        // saved, 3 are kept and 2 are read and dropped. The taken list is not cleared here, so
        // tasks registered before Load reduce how many are kept.
        ContractsLimit = TasksGenerator.GetContractsLimit(this.player);
        for (int i = 0, l = count; i < l; ++i)
        {
            TaskData task = new TaskData(null);
            task.Load(reader);
            if (generatedTasksList.size < ContractsLimit - takenTasksList.size)
            {
                generatedTasksList.Add(task);
            }
        }
    }

    #endregion
}
