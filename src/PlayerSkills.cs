using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Shared;

/// <summary>
/// 
/// Список навыков игрока (синглтон)
/// </summary>
public class PlayerSkills : ISerializable
{
	/// <summary>
	/// Created lazily on first access to S; Reload refills the existing instance instead of
	/// replacing it.
	/// </summary>
	private static PlayerSkills instance = null;
	
	private byte version = 0;
	
	/// <summary>
	/// Список навыков
	/// </summary>
	public List<Skill> SkillsList = new List<Skill>(50);
	
	private Dictionary<int, Skill> skillsMap = new Dictionary<int, Skill>();
	
	public PlayerSkills() {}
	
	/// <summary>
	/// Доступ к синглтону
	/// </summary>
	public static PlayerSkills S
	{
		get 
		{
			if (instance == null){
				createInstance();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Returns true, if the singleton has been created
	/// </summary>
	public static bool IsInitialized
	{
		get { return !(instance == null); }
	}
	
	/// <summary>
	/// Метод, перезагружающий экземпляр (при загрузке сейва)
	/// Вынужден быть статическим
	/// </summary>
	public static void Reload()
	{
		if (IsInitialized){
			instance.Clear();
			// Clear must run first because Load adds to the map, and Dictionary.Add throws on a
			// duplicate skill ID.
			instance.LoadData();
		}
		else {
			createInstance();
		}
	}
	
	private static void createInstance()
	{
		instance = new PlayerSkills();
		instance.LoadData();
	}
	
	/// <summary>
	/// Очистка данных
	/// </summary>
	public void Clear()
	{
		SkillsList.Clear();
		skillsMap.Clear();
	}
	
	/// <summary>
	/// Построение списка навыков по данным из ресурса
	/// </summary>
	/// <returns>
	/// The data.
	/// </returns>
	private bool LoadData()
	{
		return Useful.LoadUpdatableData(
			"Skills",
			"Data",
			this,
			0.0);
	}
	
	public Skill GetSkill(int id)
	{
		Skill res = null;
		return skillsMap.TryGetValue(id, out res) ? res : (Skill)null;
	}
	
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		// Выписываем количество объектов для воссоздания
		writer.Write(SkillsList.Count);
		
		for (int i = 0; i < SkillsList.Count; i++){
			Skill skill = SkillsList[i];
			// The group byte comes before each skill so Load can create the right subclass through
			// SkillsFactory before reading it.
			writer.Write((byte)skill.Group);
			skill.Save(writer);	
		}
	}

	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		int counter = reader.ReadInt32();
		
		for (int i = 0; i < counter; i++){
			Skill.Groups skillGroup = (Skill.Groups)reader.ReadByte();
			Skill skill = SkillsFactory.CreateSkill(skillGroup);
			skill.Load(reader);
			
			SkillsList.Add(skill);
			// Two skills with the same ID in one stream make Add throw partway through loading.
			skillsMap.Add(skill.ID, skill);
		}
	}
}
