/*
 * Holds one configurable anomaly property and converts it to and from a compact binary stream.
 * Type is a flag set: Save writes a fixed header (version byte, type, label, ID, two popup flags,
 * the artifact reaction list) and then one section for each flag present in Type, each written by
 * a protected Save helper. Load reads the same header and calls the matching Load helpers in the
 * same order. Reader and writer must stay aligned byte for byte. Inside a section, many fields
 * follow a boolean and are written only when it is true; the reader tests that same boolean before
 * reading them.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using Debuffs;
using Shared;


namespace Anomalies {
	/// <summary>
	/// The public fields carry Unity serialization for the editor, but Save/Load use their own
	/// format. After Load, any field whose section or guarding flag was absent keeps the value it
	/// already had, which is the field initializer on a fresh instance.
	/// </summary>
	[System.Serializable]
	public class UniversalAnomalyProperty: ISerializable {
		#region serialized_values
		[HideInInspector]
		[SerializeField]
		public AnomalyPropertyType Type;

		[SerializeField]
		[HideInInspector]
		public string Label = "New Property";

		[SerializeField]
		[HideInInspector]
		public int PropertyID;

		[SerializeField]
		[HideInInspector]
		public bool PopupOnScrewNut;

		[SerializeField]
		[HideInInspector]
		public bool PopupOnEntrance;

		/// <summary>
		/// Belongs to the header, so it is saved whatever flags Type holds: an int count followed
		/// by that many ints.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		public List<int> ArtifactsReaction = new List<int>();

		//EFFECTS
		[SerializeField]
		[HideInInspector]
		public List<int> StartPoints = new List<int>();

		[SerializeField]
		[HideInInspector]
		public List<AllDebuffCurvyParameters> Effects = new List<AllDebuffCurvyParameters>();
		
		[SerializeField]
		[HideInInspector]
		public int SubgraphNum;

		[SerializeField]
		[HideInInspector]
		public bool ILift;

		//VISUALS
		[SerializeField]
		[HideInInspector]
		public List<AnomalyVisualData> Visuals = new List<AnomalyVisualData>();

		//GROWCURVE
		[SerializeField]
		[HideInInspector]
		public AnimationCurve GrowCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField]
		[HideInInspector]
		public float GrowCurveTimeMod = 1;

		[HideInInspector]
		[SerializeField]
		public WrapMode GrowCurveWrap = WrapMode.Loop;

		//SCALEMOD
		[SerializeField]
		[HideInInspector]
		public AnimationCurve ScaleModCurve = AnimationCurve.Linear(0f, 1f, 1f, 2f);

		//DAMAGEMOD
		[HideInInspector]
		[SerializeField]
		public AnimationCurve DamageModCurve = AnimationCurve.Linear(0f, 1f, 1f, 2f);

		//MOVEMENT
		[SerializeField]
		[HideInInspector]
		public float RandomMoveMinSpeed = .2f;

		[HideInInspector]
		[SerializeField]
		public float RandomMoveMaxSpeed = 1f;

		[HideInInspector]
		[SerializeField]
		public float minimumTurnRadius = .5f;

		[HideInInspector]
		[SerializeField]
		public bool IsAgressive = false;

		[HideInInspector]
		[SerializeField]
		public float AgressionDistance= 10f;

		[HideInInspector]
		[SerializeField]
		public float MaxAgressiveRotationRadius = 1f;

		/// <summary>
		/// Null by default. SaveMovement writes a count of 0 for null, and LoadMovement turns a
		/// count of 0 back into null, so an empty list comes back from a round trip as null.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		public List<int> NotAffectedMonsters=null;

		//BONUSES
		[SerializeField]
		[HideInInspector]
		public List<BonusDescription> BonusesList = new List<BonusDescription>();

		[SerializeField]
		[HideInInspector]
		public AnimationCurve BonusesPosition = AnimationCurve.Linear(0f, 0f, 1f, 0f);

		[SerializeField]
		[HideInInspector]
		public int BonusesAmount = 1;

		[SerializeField]
		[HideInInspector]
		public bool BonusOnKill = false;

		//PREFABS
		[SerializeField]
		[HideInInspector]
		public List<PrefabDescription> PrefabsList = new List<PrefabDescription>();

		[HideInInspector]
		[SerializeField]
		public AnimationCurve PrefabsPosition = AnimationCurve.Linear(0f, 0f, 1f, 0f);

		[SerializeField]
		[HideInInspector]
		public int PrefabsAmount = 1;

		//CONDITIONS
		[SerializeField]
		[HideInInspector]
		public float CooldownTime=5f;

		[SerializeField]
		[HideInInspector]
		public float CooldownDmgEffectDiff=1f;

		[SerializeField]
		[HideInInspector]
		public bool IsCooldown = false;

		[HideInInspector]
		[SerializeField]
		public bool BonusOnCooldown = false;

		[HideInInspector]
		[SerializeField]
		public bool IsSound = false;

		[SerializeField]
		[HideInInspector]
		public float SoundAgressionMod=1f;

		[HideInInspector]
		[SerializeField]
		public bool reactOnShots = false;

		[SerializeField]
		[HideInInspector]
		public float ShotAgressionMod=1f;

		[HideInInspector]
		[SerializeField]
		public bool Entrance = false;

		[SerializeField]
		[HideInInspector]
		public bool ApplyOnEnter = false;

		[SerializeField]
		[HideInInspector]
		public bool Refresh = false;

		[HideInInspector]
		[SerializeField]
		public float DebuffsRefreshPeriod=1f;

		[SerializeField]
		[HideInInspector]
		public bool EffectsEndInAnomaly = false;

		[HideInInspector]
		[SerializeField]
		public bool UseBuffDebuffLimit = false;

		[SerializeField]
		[HideInInspector]
		public List<DebuffType> ApplyWith = new List<DebuffType>();

		/// <summary>
		/// Paired by index with ApplyWith. SaveConditions reads WithBuffs[i] for every ApplyWith
		/// index, so this list needs at least as many entries as ApplyWith.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		public List<bool> WithBuffs = new List<bool>();

		[HideInInspector]
		[SerializeField]
		public bool UseAgression = false;

		[SerializeField]
		[HideInInspector]
		public float MaxAgression=20f;

		[SerializeField]
		[HideInInspector]
		public float MinGrowth=0.2f;

		[HideInInspector]
		[SerializeField]
		public float AgressionLoss=1f;

		[SerializeField]
		[HideInInspector]
		public bool UseSpontaniousExplosion = false;

		[SerializeField]
		[HideInInspector]
		public float SpontaniousExplosionGrowth=.8f;

		[SerializeField]
		[HideInInspector]
		public bool reactOnNut = false;

		/// <summary>
		/// Stored only while reactOnNut is true, as an int count followed by int key / bool value
		/// pairs in enumeration order.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		public Dictionary<int,bool> CooldownOnScrewNut = new Dictionary<int, bool>();

		[HideInInspector]
		[SerializeField]
		public bool AgressionOnInside = false;

		[HideInInspector]
		[SerializeField]
		public float AgressionWeight = 1f;

		[HideInInspector]
		[SerializeField]
		public float AgressionPerSecondWhileInside=5f;

		[HideInInspector]
		[SerializeField]
		public bool IsCraftSystem = false;

		[HideInInspector]
		[SerializeField]
		public bool DisableAfterCraft = false;

		[SerializeField]
		[HideInInspector]
		public bool CooldownAfterCraft = false;

		[SerializeField]
		[HideInInspector]
		public List<AnomalyCraftCircle> CraftCircles = new List<AnomalyCraftCircle>();

		[HideInInspector]
		[SerializeField]
		public float AlreadyCraftedProbability = 10f;

		//SHADOWS
		[HideInInspector]
		[SerializeField]
		public bool HasShadow = false;

		[SerializeField]
		[HideInInspector]
		public Color FillColor = new Color(0f, 0f, 0f, 1f);

		[SerializeField]
		[HideInInspector]
		public float FillDensity = 0f;
		
		//COLLIDER
		[HideInInspector]
		[SerializeField]
		public Collider TheCollider;

		/// <summary>
		/// Only this path string goes into the binary stream; TheCollider itself is not written. It
		/// must be non-null when COLLIDER is set, because BinaryWriter.Write(string) throws
		/// ArgumentNullException on null.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		public string TheColliderPath;
		#endregion

		/// <summary>
		/// Receives the first byte read by Load.
		/// </summary>
		private byte CurVersion;
		/// <summary>
		/// Always 0. Save writes it as the first byte of every record.
		/// </summary>
		private byte version { get { return 0; } }

		#region save_load
		
		
		/// <summary>
		/// Section layout: the curve through UsefulServer, then the wrap mode cast to a single
		/// byte, then the time modifier as a float. LoadGrowCurve reads them back in that order.
		/// </summary>
		protected void SaveGrowCurve(BinaryWriter writer){
			UsefulServer.SerializeCurve(writer,GrowCurve);
			writer.Write((byte)GrowCurveWrap);
			writer.Write(GrowCurveTimeMod);
		}
		protected void LoadGrowCurve(BinaryReader reader){
			GrowCurve = UsefulServer.DeSerializeCurve(reader);
			GrowCurveWrap = (WrapMode)reader.ReadByte();
			GrowCurveTimeMod = reader.ReadSingle();
		}
		
		/// <summary>
		/// The ScaleMod and DamageMod sections each hold just one serialized curve.
		/// </summary>
		protected void SaveScaleMod(BinaryWriter writer){
			UsefulServer.SerializeCurve(writer,ScaleModCurve);
		}
		protected void LoadScaleMod(BinaryReader reader){
			ScaleModCurve = UsefulServer.DeSerializeCurve(reader);
		}
		protected void SaveDamageMod(BinaryWriter writer){
			UsefulServer.SerializeCurve(writer,DamageModCurve);
		}
		protected void LoadDamageMod(BinaryReader reader){
			DamageModCurve = UsefulServer.DeSerializeCurve(reader);
		}
		
		/// <summary>
		/// The three speed and turn floats and the IsAgressive flag are always written, which makes
		/// 13 bytes. The aggressive extras follow only when the flag is set. Example: aggressive
		/// with two excluded monsters gives 13 + 4 + 4 + 4 (count) + 2×4 = 33 bytes.
		/// </summary>
		protected void SaveMovement(BinaryWriter writer){
			writer.Write(RandomMoveMinSpeed);
			writer.Write(RandomMoveMaxSpeed);
			writer.Write(minimumTurnRadius);
			writer.Write(IsAgressive);
			if(IsAgressive){
				writer.Write(AgressionDistance);
				writer.Write(MaxAgressiveRotationRadius);
				int count = NotAffectedMonsters==null?0:NotAffectedMonsters.Count;
				writer.Write(count);
				for(int i=0;i<count;i++)
					writer.Write(NotAffectedMonsters[i]);
			}
		}
		/// <summary>
		/// With IsAgressive false, no further bytes are consumed, and the distance, radius and
		/// monster list keep their previous values. A positive count builds a new list rather than
		/// appending to the old one.
		/// </summary>
		protected void LoadMovement(BinaryReader reader){
			RandomMoveMinSpeed = reader.ReadSingle();
			RandomMoveMaxSpeed = reader.ReadSingle();
			minimumTurnRadius = reader.ReadSingle();
			IsAgressive = reader.ReadBoolean();
			if(IsAgressive){
				AgressionDistance = reader.ReadSingle();
				MaxAgressiveRotationRadius = reader.ReadSingle();
				int count = reader.ReadInt32();
				if(count>0){
					NotAffectedMonsters = new List<int>();
					for(int i=0;i<count;i++){
						int n = reader.ReadInt32();
						NotAffectedMonsters.Add(n);
					}
				}else
					NotAffectedMonsters=null;
			}
		}
		
		/// <summary>
		/// Writes nothing, so the NOISEEFFECT flag adds no bytes. LoadNoiseEffect must also stay
		/// empty, or every later section would be misread.
		/// </summary>
		protected void SaveNoiseEffect(BinaryWriter writer){
		}
		protected void LoadNoiseEffect(BinaryReader reader){
		}
		
		/// <summary>
		/// AgressionWeight is always written first. After it comes a chain of
		/// flag-plus-optional-payload groups, whose order LoadConditions repeats exactly.
		/// </summary>
		protected void SaveConditions(BinaryWriter writer){
			writer.Write(AgressionWeight);
			writer.Write(IsCooldown);
			if(IsCooldown){
				writer.Write(CooldownTime);
				writer.Write(CooldownDmgEffectDiff);
				writer.Write(BonusOnCooldown);
			}
			writer.Write(UseAgression);
			if(UseAgression){
				writer.Write(MaxAgression);
				writer.Write(MinGrowth);
				writer.Write(AgressionLoss);
			}
			writer.Write(reactOnNut);
			if(reactOnNut){
				// The entry count goes before the pairs so that the reader knows how many
				// key/value pairs to take.
				int count = CooldownOnScrewNut.Count;
				writer.Write(count);
				foreach (var kvp in CooldownOnScrewNut) {
					writer.Write(kvp.Key);
					writer.Write(kvp.Value);
				}
			}
			writer.Write(IsSound);
			if(IsSound){
				writer.Write(SoundAgressionMod);
			}
			writer.Write(reactOnShots);
			if(reactOnShots){
				writer.Write(ShotAgressionMod);
			}
			writer.Write(AgressionOnInside);
			if(AgressionOnInside){
				writer.Write(AgressionPerSecondWhileInside);
			}
			writer.Write(UseSpontaniousExplosion);
			if(UseSpontaniousExplosion){
				writer.Write(SpontaniousExplosionGrowth);
			}
			writer.Write(Entrance);
			if(Entrance){
				writer.Write(ApplyOnEnter);
			}
			writer.Write(Refresh);
			if(Refresh){
				writer.Write(DebuffsRefreshPeriod);
				writer.Write(EffectsEndInAnomaly);
			}
			writer.Write(UseBuffDebuffLimit);
			if(UseBuffDebuffLimit){
				// Each entry becomes an int32 for the DebuffType value followed immediately by its
				// matching WithBuffs bool.
				int count = ApplyWith.Count;
				writer.Write(count);
				for(int i=0;i<count;i++){
					writer.Write((int)ApplyWith[i]);
					writer.Write(WithBuffs[i]);
				}
			}
			// Craft data is the probability, the circle count, each circle through its own Save,
			// and then the two after-craft flags. Those flags come after the circles, so the
			// reader has to consume every circle first.
			writer.Write(IsCraftSystem);
			if(IsCraftSystem){
				writer.Write(AlreadyCraftedProbability);
				int count = CraftCircles.Count;
				writer.Write(count);
				for(int i=0;i<count;i++)
					CraftCircles[i].Save(writer);
				writer.Write(DisableAfterCraft);
				writer.Write(CooldownAfterCraft);
			}
		}
		/// <summary>
		/// Fields behind a false flag are neither read nor reset.
		/// </summary>
		protected void LoadConditions(BinaryReader reader){
			AgressionWeight = reader.ReadSingle();
			IsCooldown = reader.ReadBoolean();
			if(IsCooldown){
				CooldownTime = reader.ReadSingle();
				CooldownDmgEffectDiff = reader.ReadSingle();
				BonusOnCooldown = reader.ReadBoolean();
			}
			UseAgression = reader.ReadBoolean();
			if(UseAgression){
				MaxAgression = reader.ReadSingle();
				MinGrowth = reader.ReadSingle();
				AgressionLoss = reader.ReadSingle();
			}
			reactOnNut = reader.ReadBoolean();
			if(reactOnNut){
				// Cleared before refilling, so keys that are already present do not make
				// Dictionary.Add throw. A key repeated inside the stream still throws.
				CooldownOnScrewNut.Clear();
				int count = reader.ReadInt32();
				for(int i=0;i<count;i++){
					int nut = reader.ReadInt32();
					bool val = reader.ReadBoolean();
					CooldownOnScrewNut.Add(nut,val);
				}
			}
			IsSound = reader.ReadBoolean();
			if(IsSound)
				SoundAgressionMod = reader.ReadSingle();
			reactOnShots = reader.ReadBoolean();
			if(reactOnShots)
				ShotAgressionMod = reader.ReadSingle();
			AgressionOnInside = reader.ReadBoolean();
			if(AgressionOnInside)
				AgressionPerSecondWhileInside = reader.ReadSingle();
			UseSpontaniousExplosion = reader.ReadBoolean();
			if(UseSpontaniousExplosion)
				SpontaniousExplosionGrowth = reader.ReadSingle();
			Entrance = reader.ReadBoolean();
			if(Entrance)
				ApplyOnEnter = reader.ReadBoolean();
			Refresh = reader.ReadBoolean();
			if(Refresh){
				DebuffsRefreshPeriod = reader.ReadSingle();
				EffectsEndInAnomaly = reader.ReadBoolean();
			}
			UseBuffDebuffLimit = reader.ReadBoolean();
			// These entries are appended without clearing ApplyWith and WithBuffs first. Only a
			// fresh instance therefore ends up holding exactly the stored pairs, still aligned by
			// index.
			if(UseBuffDebuffLimit){
				int count = reader.ReadInt32();
				for(int i=0;i<count;i++){
					DebuffType dt = (DebuffType)reader.ReadInt32();
					bool val = reader.ReadBoolean();
					ApplyWith.Add(dt);
					WithBuffs.Add(val);
				}
			}
			IsCraftSystem = reader.ReadBoolean();
			if(IsCraftSystem){
				AlreadyCraftedProbability = reader.ReadSingle();
				// Circles are appended to the existing CraftCircles list.
				int count = reader.ReadInt32();
				for(int i=0;i<count;i++){
					AnomalyCraftCircle circle = new AnomalyCraftCircle();
					circle.Load(reader);
					CraftCircles.Add(circle);
				}
				DisableAfterCraft = reader.ReadBoolean();
				CooldownAfterCraft = reader.ReadBoolean();
			}
		}
		/// <summary>
		/// Layout: kill flag, amount, list count, each BonusDescription, then the position curve.
		/// </summary>
		protected void SaveBonuses(BinaryWriter writer){
			writer.Write(BonusOnKill);
			writer.Write(BonusesAmount);
			int count = BonusesList.Count;
			writer.Write(count);
			for(int i=0;i<count;i++)
				BonusesList[i].Save(writer);
			UsefulServer.SerializeCurve(writer,BonusesPosition);
		}
		/// <summary>
		/// Appends to BonusesList without clearing it, unlike LoadPrefabs, which clears its list
		/// first.
		/// </summary>
		protected void LoadBonuses(BinaryReader reader){
			BonusOnKill = reader.ReadBoolean();
			BonusesAmount = reader.ReadInt32();
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++){
				BonusDescription bd = new BonusDescription();
				bd.Load(reader);
				BonusesList.Add(bd);
			}
			BonusesPosition = UsefulServer.DeSerializeCurve(reader);
		}
		
		protected void SavePrefabs(BinaryWriter writer){
			writer.Write(PrefabsAmount);
			int count = PrefabsList.Count;
			writer.Write(count);
			for(int i=0;i<count;i++)
				PrefabsList[i].Save(writer);
			UsefulServer.SerializeCurve(writer,PrefabsPosition);
		}
		protected void LoadPrefabs(BinaryReader reader){
			// Cleared first, so loading the same instance again replaces the prefab entries
			// instead of duplicating them.
			PrefabsList.Clear();
			PrefabsAmount = reader.ReadInt32();
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++){
				PrefabDescription pd = new PrefabDescription();
				pd.Load(reader);
				PrefabsList.Add(pd);
			}
			PrefabsPosition = UsefulServer.DeSerializeCurve(reader);
		}
		
		/// <summary>
		/// BinaryWriter prefixes the string with its length, which is how ReadString knows where it
		/// ends.
		/// </summary>
		protected void SaveCollider(BinaryWriter writer){
			writer.Write(TheColliderPath);
		}
		protected void LoadCollider(BinaryReader reader){
			TheColliderPath = reader.ReadString();
		}
		
		/// <summary>
		/// Layout: SubgraphNum, then a count of start points and each start point as an int.
		/// </summary>
		protected void SaveSubgraph(BinaryWriter writer){
			writer.Write(SubgraphNum);
			int count = StartPoints.Count;
			writer.Write(count);
			for(int i=0;i<count;i++)
				writer.Write(StartPoints[i]);
		}
		/// <summary>
		/// Start points are appended to StartPoints; the list is not cleared beforehand.
		/// </summary>
		protected void LoadSubgraph(BinaryReader reader){
			SubgraphNum = reader.ReadInt32();
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++){
				int n = reader.ReadInt32();
				StartPoints.Add(n);
			}
		}
		
		/// <summary>
		/// Each effect is written by BaseDebuff.SaveCurvyDebuffToFile. ILift comes after the whole
		/// list, so the reader takes it only once all effects have been read.
		/// </summary>
		protected void SaveEffects(BinaryWriter writer){
			int count = Effects.Count;
			writer.Write(count);
			for(int i=0;i<count;i++)
				BaseDebuff.SaveCurvyDebuffToFile(Effects[i],writer);
			writer.Write(ILift);
		}
		/// <summary>
		/// A new AllDebuffCurvyParameters is created for each entry and filled by
		/// BaseDebuff.LoadCurvyDebuffFromFile before it is appended.
		/// </summary>
		protected void LoadEffects(BinaryReader reader){
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++){
				AllDebuffCurvyParameters adcp = new AllDebuffCurvyParameters();
				BaseDebuff.LoadCurvyDebuffFromFile(reader,adcp);
				Effects.Add(adcp);
			}
			ILift = reader.ReadBoolean();
		}
		
		/// <summary>
		/// Layout: a count, then each AnomalyVisualData writing itself.
		/// </summary>
		protected void SaveVisuals(BinaryWriter writer){
			int count = Visuals.Count;
			writer.Write(count);
			for(int i=0;i<count;i++)
				Visuals[i].Save(writer);
		}
		protected void LoadVisuals(BinaryReader reader){
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++){
				AnomalyVisualData avd = new AnomalyVisualData();
				avd.Load(reader);
				Visuals.Add(avd);
			}
		}
		/// <summary>
		/// This section stores only the fill color, through the UsefulServer helper, and the fill
		/// density.
		/// </summary>
		protected void SaveShadows(BinaryWriter writer){
			UsefulServer.SerializeColor(writer,FillColor);
			writer.Write(FillDensity);
		}
		protected void LoadShadows(BinaryReader reader){
			FillColor = UsefulServer.DeSerializeColor(reader);
			FillDensity = reader.ReadSingle();
		}
		/// <summary>
		/// Sections come after the header in this fixed order: effects, visuals, grow curve, scale,
		/// damage, noise, movement, conditions, bonus, prefab, shadow, subgraph, collider. The
		/// order follows these calls, not the field declarations. For example, with only EFFECTS
		/// and MOVEMENT set, the stream is the header, then the effects section, then the movement
		/// section.
		/// </summary>
		public void Save(BinaryWriter writer){
			writer.Write(version);
			writer.Write((int)Type);
			writer.Write(Label);
			writer.Write(PropertyID);
			writer.Write(PopupOnScrewNut);
			writer.Write(PopupOnEntrance);
			int count = ArtifactsReaction.Count;
			writer.Write(count);
			for(int i=0;i<count;i++)
				writer.Write(ArtifactsReaction[i]);
			// (Type & X) == X is true only when every bit of X is set in Type. A cleared flag
			// leaves its section out of the stream completely.
			if((Type&AnomalyPropertyType.EFFECTS)==AnomalyPropertyType.EFFECTS){
				SaveEffects(writer);
			}
			if((Type&AnomalyPropertyType.VISUALS)==AnomalyPropertyType.VISUALS){
				SaveVisuals(writer);
			}
			if((Type&AnomalyPropertyType.GROWCURVE)==AnomalyPropertyType.GROWCURVE){
				SaveGrowCurve(writer);
			}
			if((Type&AnomalyPropertyType.SCALEMOD)==AnomalyPropertyType.SCALEMOD){
				SaveScaleMod(writer);
			}
			if((Type&AnomalyPropertyType.DAMAGEMOD)==AnomalyPropertyType.DAMAGEMOD){
				SaveDamageMod(writer);
			}
			if((Type&AnomalyPropertyType.NOISEEFFECT)==AnomalyPropertyType.NOISEEFFECT){
				SaveNoiseEffect(writer);
			}
			if((Type&AnomalyPropertyType.MOVEMENT)==AnomalyPropertyType.MOVEMENT){
				SaveMovement(writer);
			}
			if((Type&AnomalyPropertyType.CONDITIONS)==AnomalyPropertyType.CONDITIONS){
				SaveConditions(writer);
			}
			if((Type&AnomalyPropertyType.BONUS)==AnomalyPropertyType.BONUS){
				SaveBonuses(writer);
			}
			if((Type&AnomalyPropertyType.PREFAB)==AnomalyPropertyType.PREFAB){
				SavePrefabs(writer);
			}
			if((Type&AnomalyPropertyType.SHADOW)==AnomalyPropertyType.SHADOW){
				SaveShadows(writer);
			}
			if((Type&AnomalyPropertyType.SUBGRAPH)==AnomalyPropertyType.SUBGRAPH){
				SaveSubgraph(writer);
			}
			if((Type&AnomalyPropertyType.COLLIDER)==AnomalyPropertyType.COLLIDER){
				SaveCollider(writer);
			}
		}
		/// <summary>
		/// The section sequence is decided from the Type just read, not from CurVersion. It has to
		/// mirror Save, because no section carries a length or marker that would let the reader
		/// skip or resynchronize.
		/// </summary>
		public void Load(BinaryReader reader){
			CurVersion = reader.ReadByte();
			Type = (AnomalyPropertyType)reader.ReadInt32();
			Label = reader.ReadString();
			PropertyID = reader.ReadInt32();
			PopupOnScrewNut = reader.ReadBoolean();
			PopupOnEntrance = reader.ReadBoolean();
			// Artifact reactions are appended to the existing list, so only a fresh instance holds
			// exactly the stored values.
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++){
				int n = reader.ReadInt32();
				ArtifactsReaction.Add(n);
			}
			if((Type&AnomalyPropertyType.EFFECTS)==AnomalyPropertyType.EFFECTS){
				LoadEffects(reader);
			}
			if((Type&AnomalyPropertyType.VISUALS)==AnomalyPropertyType.VISUALS){
				LoadVisuals(reader);
			}
			if((Type&AnomalyPropertyType.GROWCURVE)==AnomalyPropertyType.GROWCURVE){
				LoadGrowCurve(reader);
			}
			if((Type&AnomalyPropertyType.SCALEMOD)==AnomalyPropertyType.SCALEMOD){
				LoadScaleMod(reader);
			}
			if((Type&AnomalyPropertyType.DAMAGEMOD)==AnomalyPropertyType.DAMAGEMOD){
				LoadDamageMod(reader);
			}
			if((Type&AnomalyPropertyType.NOISEEFFECT)==AnomalyPropertyType.NOISEEFFECT){
				LoadNoiseEffect(reader);
			}
			if((Type&AnomalyPropertyType.MOVEMENT)==AnomalyPropertyType.MOVEMENT){
				LoadMovement(reader);
			}
			if((Type&AnomalyPropertyType.CONDITIONS)==AnomalyPropertyType.CONDITIONS){
				LoadConditions(reader);
			}
			if((Type&AnomalyPropertyType.BONUS)==AnomalyPropertyType.BONUS){
				LoadBonuses(reader);
			}
			if((Type&AnomalyPropertyType.PREFAB)==AnomalyPropertyType.PREFAB){
				LoadPrefabs(reader);
			}
			if((Type&AnomalyPropertyType.SHADOW)==AnomalyPropertyType.SHADOW){
				LoadShadows(reader);
			}
			if((Type&AnomalyPropertyType.SUBGRAPH)==AnomalyPropertyType.SUBGRAPH){
				LoadSubgraph(reader);
			}
			if((Type&AnomalyPropertyType.COLLIDER)==AnomalyPropertyType.COLLIDER){
				LoadCollider(reader);
			}
		}
		#endregion
	}
}
