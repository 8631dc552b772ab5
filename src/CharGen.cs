/*
 * Builds procedurally generated characters for a Unity scene. On first use it loads names, trait
 * and line entries, portrait parts, classes, species and items from XML. The names and libraries
 * go into shared Util and ItemGen stores, and the trait and line entries go into per-category
 * lists on this component. Three paths then assemble units: generateGeneric makes class-driven
 * units with no personality data; generateChar makes full named characters with traits, biography
 * and dialogue; generateRecruit rolls a recruit's mechanics and look, which
 * convertRecruitToCharacter later completes with personality and dialogue. Each path hands its
 * stats and skill progression to CharLeveler to reach the target level, then reconciles Level,
 * PromotionLevels and Salary. Util also keeps cross-call trackers of recent classes, life skills,
 * personalities, genders and Strength/Psy growth counts, which the pickers read to steer later
 * rolls away from repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The attribute lists below stay null until importCharGenerationXMLFiles runs. Any picker that
/// reads them therefore depends on Start, or one of the generators that call the import first,
/// having loaded data before it is used.
/// </summary>
public class CharGen : MonoBehaviour
{
	/// <summary>
	/// Unity calls this once when the component starts. Loading here means the pickers used by
	/// generateRecruit, generateBark and pickRandomCampActivities, which do not import on their
	/// own, find their lists filled.
	/// </summary>
	private void Start()
	{
		this.importCharGenerationXMLFiles();
		// The class entry named UNIVERSAL VALUES carries base stat modifiers that generateStats
		// applies to every character before class and species modifiers. The generators fetch it
		// again if it is still null when they run.
		this.universalClassValues = Util.getCharClass("UNIVERSAL VALUES");
	}

	/// <summary>
	/// Does its work once per component instance. importedFiles is set only after every step below
	/// has finished, so an exception part-way leaves it false, and the next call repeats all steps.
	/// Names and attributes are always reloaded into this instance. The portrait, class, species
	/// and item steps skip themselves when the shared libraries are already filled, so a second
	/// CharGen reuses those libraries.
	/// </summary>
	private void importCharGenerationXMLFiles()
	{
		if (!this.importedFiles)
		{
			Logger.Log("running importCharGenerationXMLFiles()");
			// The field initializer already creates a loader; this guard creates one again only if
			// the field has been set to null since then.
			if (this.xmlLoader == null)
			{
				this.xmlLoader = new LoadXML();
			}
			// Every step below shares the one loader and reads its parsed output right after its
			// own loadXMLFrom call, before the next step loads another file. Keep that pairing if
			// steps are added or moved.
			this.loadNames();
			this.loadAttributes();
			this.loadPortraitData();
			this.buildClassesLibrary();
			this.buildSpeciesLibrary();
			this.buildItemLibrary();
			Logger.Log("finished importing CharGen XML files!");
			this.importedFiles = true;
		}
	}

	/// <summary>
	/// Fills the shared Util.allNames list that generateName searches by race, gender and name-part
	/// category.
	/// </summary>
	private void loadNames()
	{
		this.xmlLoader.loadXMLFrom("XML/CharNames");
		Util.allNames = this.xmlLoader.parsedCharNames;
	}

	/// <summary>
	/// One XML file holds every attribute-like entry: life skills, traits, likes, tics, laughs,
	/// expletives, player references, bio details and dialogue lines. splitAttributes sorts them
	/// into this component's lists by their type key.
	/// </summary>
	private void loadAttributes()
	{
		this.xmlLoader.loadXMLFrom("XML/CharAttributes");
		List<Dictionary<string, string>> charAttributes = this.xmlLoader.parsedDataDictionary;
		this.splitAttributes(charAttributes);
	}

	/// <summary>
	/// Rebuilds every category list from scratch, so calling it again drops the entries from any
	/// earlier load. The loop reads entries from the end backwards, so each list holds its entries
	/// in reverse file order. An entry with no type key is dropped. Any type not named below, such
	/// as Greeting or Attack, falls through to dialogueDictionaries.
	/// </summary>
	private void splitAttributes(List<Dictionary<string, string>> charAttributes)
	{
		this.lifeSkills = new List<Dictionary<string, string>>();
		this.physAttributesPos = new List<Dictionary<string, string>>();
		this.physAttributesNeg = new List<Dictionary<string, string>>();
		this.persAttributes = new List<Dictionary<string, string>>();
		this.dialogueDictionaries = new List<Dictionary<string, string>>();
		this.likeData = new List<Dictionary<string, string>>();
		this.tics = new List<Dictionary<string, string>>();
		this.laughs = new List<Dictionary<string, string>>();
		this.expletives = new List<Dictionary<string, string>>();
		this.playerReferenceTerms = new List<Dictionary<string, string>>();
		this.bioDetailData = new List<Dictionary<string, string>>();
		for (int i = charAttributes.Count - 1; i >= 0; i--)
		{
			string value = null;
			// TryGetValue leaves value null when the entry has no type key, and the null check
			// below then skips the entry entirely.
			charAttributes[i].TryGetValue("type", out value);
			if (value != null)
			{
				if (!(value == "Life Skill"))
				{
					if (!(value == "Personality Trait"))
					{
						if (!(value == "Physical Trait"))
						{
							if (!(value == "Like Data"))
							{
								if (!(value == "Tic"))
								{
									if (!(value == "Laugh"))
									{
										if (!(value == "Expletive"))
										{
											if (!(value == "Player Reference"))
											{
												if (!(value == "Bio Detail"))
												{
													// This is the fallback bucket: every entry whose
													// type matched none of the named categories is
													// treated as a dialogue line. pickDialogue and
													// regenerateDialogue later filter this list by the
													// same type key.
													this.dialogueDictionaries.Add(charAttributes[i]);
												}
												else
												{
													this.bioDetailData.Add(charAttributes[i]);
												}
											}
											else
											{
												this.playerReferenceTerms.Add(charAttributes[i]);
											}
										}
										else
										{
											this.expletives.Add(charAttributes[i]);
										}
									}
									else
									{
										this.laughs.Add(charAttributes[i]);
									}
								}
								else
								{
									this.tics.Add(charAttributes[i]);
								}
							}
							else
							{
								this.likeData.Add(charAttributes[i]);
							}
						}
						else
						{
							// Physical traits are split by their posOrNeg key. An entry whose
							// posOrNeg is missing, or is anything other than pos or neg, goes into
							// neither list and is lost.
							string value2 = null;
							charAttributes[i].TryGetValue("posOrNeg", out value2);
							if (value2 == "pos")
							{
								this.physAttributesPos.Add(charAttributes[i]);
							}
							else if (value2 == "neg")
							{
								this.physAttributesNeg.Add(charAttributes[i]);
							}
						}
					}
					else
					{
						this.persAttributes.Add(charAttributes[i]);
					}
				}
				else
				{
					this.lifeSkills.Add(charAttributes[i]);
				}
			}
		}
	}

	/// <summary>
	/// Skipped when the shared portrait data is already filled, for example by an earlier CharGen.
	/// The argument joins a campaign-specific path, built from the current campaign, and the
	/// default XML/PortraitData path with a '|' between them.
	/// </summary>
	private void loadPortraitData()
	{
		if (Util.portraitData.Count == 0)
		{
			this.xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PortraitData", "") + "|XML/PortraitData");
			Util.setPortraitData(this.xmlLoader.parsedPortraitElements);
		}
	}

	/// <summary>
	/// Fills the shared class library only while it is empty. Util.convertDictionariesToCharClasses
	/// turns each parsed entry into a CharClass that getCharClass and getAllCharClasses can later
	/// return.
	/// </summary>
	private void buildClassesLibrary()
	{
		if (Util.classesLibrary.Count == 0)
		{
			this.xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Classes", "") + "|XML/Classes");
			Util.convertDictionariesToCharClasses(this.xmlLoader.parsedDataDictionary);
		}
	}

	/// <summary>
	/// Fills the shared species library only while it is empty. The species supply growth points,
	/// genders, move types, default classes and base stat modifiers to the pickers below.
	/// </summary>
	private void buildSpeciesLibrary()
	{
		if (Util.speciesLibrary.Count == 0)
		{
			this.xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Species", "") + "|XML/Species");
			Util.convertDictionariesToSpecies(this.xmlLoader.parsedDataDictionary);
		}
	}

	/// <summary>
	/// Item data load only while ItemGen reports all its item parameters as null. This check plays
	/// the same role as the Count checks above.
	/// </summary>
	private void buildItemLibrary()
	{
		if (ItemGen.areAllItemParametersNull())
		{
			this.xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Items", "") + "|XML/Items");
			ItemGen.getAllItems(this.xmlLoader.parsedDataDictionary, false);
		}
	}

	/// <summary>
	/// Produces numToGenerate full characters through generateChar, with no forced class, name or
	/// gender, no extra tags or triggers and no forced inventory. A count of zero or less returns
	/// an empty list. The calls share this component and Util's recent-pick trackers, so each
	/// character's class, life skill and personality push the next ones toward different picks.
	/// </summary>
	public List<LoadedCharacter> generateChars(int numToGenerate, List<string> potentialRaces, int minLevel, int maxLevel, int salaryPercentageMultiplier, int salaryVariance, string generateInvMaterials, int generateInvQuality)
	{
		List<LoadedCharacter> generatedCharacters = new List<LoadedCharacter>();
		for (int i = 0; i < numToGenerate; i++)
		{
			Logger.Log(string.Concat(new string[]
			{
				"generating character ",
				(i + 1).ToString(),
				" out of ",
				numToGenerate.ToString()
			}));
			// Empty strings, not null, go in for forceClass and forceName, because generateChar
			// reads their Length without a null check. usedNames is left null, so whatever
			// excludedNames list an earlier call set stays in force.
			LoadedCharacter item = this.generateChar(potentialRaces, minLevel, maxLevel, "", "", "", true, generateInvMaterials, generateInvQuality, null, null, salaryPercentageMultiplier, salaryVariance, null, null);
			generatedCharacters.Add(item);
		}
		return generatedCharacters;
	}

	/// <summary>
	/// Builds a generic, class-driven unit. Race comes from the class, and the name is either given
	/// or rolled. The unit has no life skill, traits, likes, biography, dialogue or camp
	/// activities. Growths come only from the class's growth points and modifiers. If one of the
	/// listed weapon classes ends up with nothing in its weapon hand, Strength is raised by level
	/// band and the class's basic attack is put first in its skill list.
	/// </summary>
	public LoadedCharacter generateGeneric(string name, string forceGender, string faction, string charClass, string forceSpecies, string withInv, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, int charLevel, int salaryPercentageMultiplier, int salaryVariance)
	{
		Logger.Log(string.Concat(new object[]
		{
			"running generateGeneric() in CharGen; name = ",
			name,
			", charLevel = ",
			charLevel.ToString()
		}));
		// Makes sure attribute and library data exist, because this can be called before Start has
		// run.
		this.importCharGenerationXMLFiles();
		if (this.universalClassValues == null)
		{
			this.universalClassValues = Util.getCharClass("UNIVERSAL VALUES");
		}
		// The unit is marked both generic and procedurally generated. generateChar sets isGeneric
		// to false instead.
		LoadedCharacter newUnit = new LoadedCharacter();
		newUnit.isGeneric = true;
		newUnit.isProcGen = true;
		newUnit.category = "character";
		newUnit.faction = faction;
		newUnit.charClass = charClass;
		newUnit.baseClass = this.getBaseClassForClass(charClass);
		// classInfo is looked up once and then reused for growths, stats, level arithmetic, sprite
		// set, portrait, skill progression and inventory below.
		CharClass classInfo = Util.getCharClass(charClass);
		// forceSpecies is used only when it is one of the six known races and the class name
		// contains none of Spirit, Spriggat or Golem. Otherwise a race is drawn from the class's
		// required species. Gender comes from that species' gender list.
		newUnit.raceAndGender = this.getRaceAndGenderFromClass(charClass, forceSpecies);
		// This placeholder two-part name is replaced on both branches below.
		newUnit.charName = new List<string>
		{
			"",
			""
		};
		// A name of RANDOM or RANDOM/ means roll one. Any other name is split on '/' into parts,
		// and a name with no slash gets an empty last name added so there are always at least two
		// parts.
		if (name != "RANDOM" && name != "RANDOM/")
		{
			newUnit.charName = Util.splitString(name, '/');
			if (newUnit.charName.Count == 1)
			{
				newUnit.charName.Add("");
			}
			// forceGender is applied only on the given-name branch. A rolled name keeps the gender
			// from the species roll, so the name matches it. Null, empty and Either all leave the
			// rolled gender unchanged.
			if (forceGender != null && forceGender.Length > 0 && forceGender != "Either")
			{
				newUnit.raceAndGender[1] = forceGender;
			}
		}
		else
		{
			newUnit.charName = this.generateName(newUnit.raceAndGender);
		}
		// loadID joins the first and last name with '/', so First and Last give First/Last. A
		// one-part name would give First/.
		if (newUnit.charName.Count > 1)
		{
			newUnit.loadID = newUnit.charName[0] + "/" + newUnit.charName[1];
		}
		else
		{
			newUnit.loadID = newUnit.charName[0] + "/";
		}
		// -1 means no nickname threshold. Generic units have no personality traits to average one
		// from.
		newUnit.nickThresh = -1;
		// baseGrowths keeps the unadjusted class roll. It is what the leveler receives below,
		// while newUnit.statGrowths holds the class-adjusted copy used for the starting stats.
		Dictionary<string, int> baseGrowths = this.generateStatGrowthsForClass(classInfo);
		// Physical and personality attributes are null here, so only the class's growth modifiers
		// and the clamp of negative growths to 0 apply.
		newUnit.statGrowths = this.adjustGrowthsByClassEtAl(baseGrowths, classInfo, newUnit.raceAndGender, null, null);
		// salaryVariance is passed on as the Materialism spread: Materialism becomes 100 plus a
		// random offset drawn between -salaryVariance and salaryVariance + 1.
		Dictionary<string, int> baseStats = this.generateStats(newUnit.raceAndGender, classInfo, newUnit.statGrowths, salaryVariance);
		// Morale is forced to 0 after stat generation, which overrides any default or modifier
		// value.
		baseStats["Morale"] = 0;
		// startingStats snapshots the level-1 stats before the leveler changes anything.
		newUnit.startingStats = Util.cloneDictionaryStringInt(baseStats);
		// This value goes to the leveler. A base class with reqLvl.min 1 and charLevel 5 gives 1 +
		// 5 - 2 = 4. A promoted class with min 10 and charLevel 5 gives 13. A result below 1, as
		// with a base class at charLevel 1, means no levelling at all.
		int promotedClassMinLvl = classInfo.reqLvl.min + charLevel - 2;
		// extraLevels counts the levels a class's minimum implies above 1. For example, reqLvl.min
		// 10 gives 9, and those 9 are moved from Level into PromotionLevels after levelling.
		int extraLevels = classInfo.reqLvl.min - 1;
		newUnit.moveType = this.generateMoveType(newUnit.raceAndGender);
		newUnit.moveSound = this.generateMoveSound(newUnit.raceAndGender, newUnit.baseClass);
		// defaultMoveType keeps a copy of the species move type alongside the current moveType.
		newUnit.defaultMoveType = newUnit.moveType;
		// The sprite set is the class's set, with a race override applied and any GENDER token
		// replaced by the gender.
		newUnit.spriteSet = this.generateSpriteSet(classInfo, newUnit.raceAndGender);
		newUnit.defaultSkillAnim = this.getDefaultSkillAnim(charClass);
		// Passing isGeneric true makes generatePortrait fetch a prebuilt generic portrait keyed by
		// class, species and gender, instead of assembling random parts.
		newUnit.portrait = this.generatePortrait(newUnit.charName, classInfo, newUnit.raceAndGender, true);
		// Generic units get -1 genes because their portraits are not built from the numbered parts
		// that determineGenes reads.
		newUnit.genes = -1;
		// Lissits get their own voice sets by gender; everyone else uses Female for females and
		// Male otherwise.
		newUnit.voiceSet = this.generateVoiceSet(newUnit.raceAndGender);
		// Voice pitch is a random factor drawn from floatRng's range of 0.8 to 1.2.
		floatRng pitchRange = new floatRng(0.8f, 1.2f);
		newUnit.voicePitch = pitchRange.ChooseFromRange();
		// The progression is built from baseStats before any Starting Skills change, and generic
		// units get no life-skill or trait skill insertions.
		List<SkillProgression> skillProgression = this.generateSkillProgression(newUnit.raceAndGender, classInfo, baseStats, null, null, null);
		// The class's Starting Skills value decides how many leading progression entries are
		// learned at level 1. The rest are spread over later levels.
		skillProgression = this.learnSkillsAtLevels(baseStats["Starting Skills"], 1, skillProgression, null, null, null, classInfo.skillProgressionSpecific);
		// The leveler holds the results itself, and they are copied back onto the unit right
		// after.
		CharLeveler leveler = new CharLeveler();
		// Below 1, only the starting skills and masteries up to level 1 are granted. Otherwise
		// levelUp advances the unit. baseStats is passed as both stat arguments, and empty lists
		// stand in for the skills, masteries and counterattacks the unit already knows.
		if (promotedClassMinLvl < 1)
		{
			leveler.getStartingSkillsAndMasteries(baseStats, baseStats, baseGrowths, new List<string>(), new List<string>(), new List<string>(), null, skillProgression, 1);
		}
		else
		{
			leveler.levelUp(promotedClassMinLvl, baseStats, baseStats, baseGrowths, new List<string>(), new List<string>(), new List<string>(), null, skillProgression, Util.formatNewUnitData(), true);
		}
		// The unit takes the leveler's stats, progression, skills, masteries, counterattacks and
		// tags. baseStats is then re-cloned from the levelled stats so the two dictionaries are
		// separate.
		newUnit.stats = leveler.stats;
		newUnit.baseStats = Util.cloneDictionaryStringInt(newUnit.stats);
		newUnit.skillProgression = leveler.skillProgression;
		newUnit.skills = leveler.skills;
		newUnit.masteries = leveler.masteries;
		newUnit.counterAttacks = leveler.counterAttacks;
		newUnit.tags = leveler.tags;
		// Moves the class-implied levels into PromotionLevels. With Level 14 and extraLevels 9,
		// Level becomes 5 and PromotionLevels gains 9 in both dictionaries.
		if (extraLevels > 0)
		{
			newUnit.stats["Level"] -= extraLevels;
			newUnit.baseStats["Level"] -= extraLevels;
			newUnit.stats["PromotionLevels"] += extraLevels;
			newUnit.baseStats["PromotionLevels"] += extraLevels;
		}
		// Golem and Spirit units draw no salary. Others get Util.calculateSalary from race, class,
		// base stats, promotion levels and the caller's percentage multiplier.
		if (newUnit.raceAndGender[0] == "Golem" || newUnit.raceAndGender[0] == "Spirit")
		{
			newUnit.stats["Salary"] = 0;
		}
		else
		{
			newUnit.stats["Salary"] = Util.calculateSalary(newUnit.raceAndGender, newUnit.charClass, newUnit.baseStats, newUnit.stats["PromotionLevels"], salaryPercentageMultiplier);
		}
		// The salary is copied into baseStats so both dictionaries agree on it.
		newUnit.baseStats["Salary"] = newUnit.stats["Salary"];
		// If Level still exceeds the requested charLevel, the excess replaces PromotionLevels (it
		// does not add to it), and Level is capped at charLevel. For example, Level 8 against
		// charLevel 5 sets PromotionLevels to 3. Salary was computed before this step, from the
		// earlier PromotionLevels.
		if (newUnit.stats["Level"] > charLevel)
		{
			newUnit.stats["PromotionLevels"] = newUnit.stats["Level"] - charLevel;
			newUnit.baseStats["PromotionLevels"] = newUnit.stats["Level"] - charLevel;
			newUnit.stats["Level"] = charLevel;
			newUnit.baseStats["Level"] = charLevel;
		}
		// withInv names forced items, and generateInv adds the class kit. The life skill argument
		// is null because generic units have none, so no starting item or economic-class quality
		// applies.
		newUnit.inventory = this.generateInventory(newUnit.raceAndGender, classInfo, null, withInv, generateInv, generateInvMaterials, generateInvQuality);
		// Equipment is derived from the inventory and the masteries the leveler granted, so an
		// item whose mastery the unit lacks stays unequipped.
		newUnit.equipment = this.generateEquipmentReference(newUnit.inventory, newUnit.masteries);
		// The compensation below runs only for the physical classes listed in the next condition.
		// Other classes with an empty weapon hand are left as they are.
		if (newUnit.getItemInEquipmentSlot("Weapon Hand") == null)
		{
			if (newUnit.charClass == "Cavalier" || newUnit.charClass == "Spearman" || newUnit.charClass == "Axefighter" || newUnit.charClass == "Barudit" || newUnit.charClass == "Gasul" || newUnit.charClass == "Swordsman" || newUnit.charClass == "Bowman" || newUnit.charClass == "Crossbowman" || newUnit.charClass == "Assassin" || newUnit.charClass == "Engineer")
			{
				Logger.Log("   generated physical unit lacks an equipped weapon! adjusting strength and granting base attack for class type.");
				// The Strength bonus grows by level band: +3, then +2 more for each of the bands
				// above 3, 10, 15 and 20. For example, charLevel 12 gives 3 + 2 + 2 = 7, and
				// charLevel 25 gives 11.
				newUnit.stats["Strength"] += 3;
				if (charLevel > 3)
				{
					newUnit.stats["Strength"] += 2;
				}
				if (charLevel > 10)
				{
					newUnit.stats["Strength"] += 2;
				}
				if (charLevel > 15)
				{
					newUnit.stats["Strength"] += 2;
				}
				if (charLevel > 20)
				{
					newUnit.stats["Strength"] += 2;
				}
				// baseStats is re-cloned so the Strength boost counts as base Strength. Salary was
				// already set, from the earlier baseStats.
				newUnit.baseStats = Util.cloneDictionaryStringInt(newUnit.stats);
				// Inserting at index 0 puts the class's basic attack ahead of every skill the
				// leveler granted.
				if (newUnit.charClass == "Cavalier")
				{
					newUnit.skills.Insert(0, "Lance");
				}
				else if (newUnit.charClass == "Spearman")
				{
					newUnit.skills.Insert(0, "Spear");
				}
				else if (newUnit.charClass == "Axefighter")
				{
					newUnit.skills.Insert(0, "Axe");
				}
				else if (newUnit.charClass == "Barudit" || newUnit.charClass == "Gasul")
				{
					newUnit.skills.Insert(0, "Mace");
				}
				else if (newUnit.charClass == "Swordsman")
				{
					newUnit.skills.Insert(0, "Sword");
				}
				else if (newUnit.charClass == "Bowman")
				{
					newUnit.skills.Insert(0, "Bow");
				}
				else if (newUnit.charClass == "Crossbowman")
				{
					newUnit.skills.Insert(0, "Crossbow");
				}
				else if (newUnit.charClass == "Assassin")
				{
					newUnit.skills.Insert(0, "Knife");
				}
				else if (newUnit.charClass == "Engineer")
				{
					newUnit.skills.Insert(0, "Wrench");
				}
			}
		}
		// Caller tags are added with -1 as the second argument to addTags.
		if (tags != null)
		{
			newUnit.addTags(tags, -1);
		}
		if (triggers != null)
		{
			newUnit.addTriggers(triggers);
		}
		// The unit takes the next character ID from the global UniqueID counter.
		newUnit.uniqueID = UniqueID.nextCharID();
		// New units start at coordinates 0,0,0.
		newUnit.coords = new List<int>
		{
			0,
			0,
			0
		};
		newUnit.triggers = new List<string>();
		newUnit.statusEffects = new List<StatusEffect>();
		newUnit.skillsUsed = new List<string>();
		// Species that emit light pass their light settings and animation to the unit. A null
		// selfLight means the unit has no light of its own.
		Species speciesInfo = Util.getSpecies(newUnit.raceAndGender[0]);
		if (speciesInfo.selfLight != null)
		{
			newUnit.selfLight = speciesInfo.selfLight;
			newUnit.selfLightAnim = speciesInfo.selfLightAnim;
		}
		return newUnit;
	}

	/// <summary>
	/// Builds a full named character. In order it picks race and gender (or race from a forced
	/// class), name, life skill, traits, likes, nickname threshold, level, class, growths, stats,
	/// look, skills, biography and relatives, tags, camp activities, immunities, levelled stats,
	/// inventory, voice lines and dialogue. forceClass and forceName must be non-null strings,
	/// since their Length is read. At the end the life skill and personality are recorded in Util's
	/// trackers, so later characters steer away from them.
	/// </summary>
	public LoadedCharacter generateChar(List<string> potentialRaces, int minLevel, int maxLevel, string forceClass, string forceName, string forceGender, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, int salaryPercentageMultiplier, int salaryVariance, string forceInv, List<string> usedNames = null)
	{
		Logger.Log(string.Concat(new object[]
		{
			"running generateChar(); minLevel = ",
			minLevel.ToString(),
			", maxLevel = ",
			maxLevel.ToString(),
			"; forceClass = ",
			forceClass,
			"; forceName = ",
			forceName,
			"; forceGender = ",
			forceGender,
			"; generateInv = ",
			generateInv.ToString(),
			"; forceInv = ",
			forceInv,
			"; tags = ",
			tags
		}));
		// Loads data if Start has not already done so.
		this.importCharGenerationXMLFiles();
		if (this.universalClassValues == null)
		{
			this.universalClassValues = Util.getCharClass("UNIVERSAL VALUES");
		}
		LoadedCharacter newUnit = new LoadedCharacter();
		newUnit.isGeneric = false;
		newUnit.isProcGen = true;
		newUnit.category = "character";
		// Full characters always start in the fixed faction set here; generateGeneric takes its
		// faction from the caller instead.
		newUnit.faction = "Plundercorps";
		// A null race list means any of the six playable races can be picked.
		if (potentialRaces == null)
		{
			potentialRaces = new List<string>
			{
				"Human",
				"Lissit",
				"Shadowling",
				"Spriggat",
				"Spirit",
				"Golem"
			};
		}
		// A non-empty forceClass decides the race. With exactly one candidate race, that race is
		// tried as the forced race; otherwise the class's required species decides. An empty
		// forceClass, or null, picks race and gender freely, balanced by Util's gender counts.
		if (forceClass != null)
		{
			if (forceClass.Length > 0)
			{
				string forcedRace = "";
				if (potentialRaces.Count == 1)
				{
					forcedRace = potentialRaces[0];
				}
				newUnit.raceAndGender = this.getRaceAndGenderFromClass(forceClass, forcedRace);
			}
			else
			{
				newUnit.raceAndGender = this.pickRaceAndGender(potentialRaces);
			}
		}
		else
		{
			newUnit.raceAndGender = this.pickRaceAndGender(potentialRaces);
		}
		// The gender override applies after either race path. An empty string or Either leaves the
		// rolled gender in place.
		if (forceGender != null && forceGender.Length > 0 && forceGender != "Either")
		{
			newUnit.raceAndGender[1] = forceGender;
		}
		Logger.Log(string.Concat(new string[]
		{
			"   creating a ",
			newUnit.raceAndGender[0],
			" with gender ",
			newUnit.raceAndGender[1],
			"..."
		}));
		// Any non-empty name other than RANDOM or RANDOM/ is used as given, split at '/' by
		// Util.splitStringInTwo.
		if (forceName.Length > 0 && forceName != "RANDOM" && forceName != "RANDOM/")
		{
			newUnit.charName = Util.splitStringInTwo(forceName, '/');
		}
		else
		{
			// When given, usedNames replaces excludedNames, and it stays in place for later calls
			// until replaced again. generateName skips names in it unless that would leave no
			// candidates.
			if (usedNames != null)
			{
				this.excludedNames = usedNames;
			}
			newUnit.charName = this.generateName(newUnit.raceAndGender);
		}
		if (newUnit.charName.Count > 1)
		{
			newUnit.loadID = newUnit.charName[0] + "/" + newUnit.charName[1];
		}
		else
		{
			newUnit.loadID = newUnit.charName[0] + "/";
		}
		// The life skill is picked first because pickPhysicalAttributes reads its gainAttribute
		// and getStartingLevel reads its gainLevel.
		newUnit.lifeSkill = this.pickLifeSkill(newUnit.raceAndGender);
		// This gives up to three physical traits: one granted by the life skill, one positive and
		// one negative.
		newUnit.physicalAttributes = this.pickPhysicalAttributes(newUnit.raceAndGender, newUnit.lifeSkill);
		// This gives up to two personality traits. They are not in Util's recent personalities and
		// do not exclude each other.
		newUnit.personalityAttributes = this.pickPersonalityAttributes(newUnit.raceAndGender);
		// Likes are one hobby and one miscellaneous like, or none for Golems and Spirits.
		newUnit.thingsLiked = this.pickThingsLiked(newUnit.raceAndGender);
		// The nickname threshold is the rounded mean of the traits' positive nickThresh values, or
		// -1 when none has one.
		newUnit.nickThresh = this.generateNicknameThreshold(newUnit.personalityAttributes);
		// The starting level is a random roll between minLevel and maxLevel, plus the life skill's
		// gainLevel when it has one, so it can exceed maxLevel.
		int charLevel = this.getStartingLevel(minLevel, maxLevel, newUnit.lifeSkill);
		CharClass classInfo;
		// A forced class takes its growths from the class's growth points only; forceClass must be
		// non-null here since its Length is read. Without one, race-based growths are rolled first
		// and then decide the class, because getPotentialClasses checks each class's growth
		// requirements against them.
		if (forceClass.Length > 0)
		{
			newUnit.charClass = forceClass;
			classInfo = Util.getCharClass(forceClass);
			newUnit.statGrowths = this.generateStatGrowthsForClass(classInfo);
		}
		else
		{
			newUnit.statGrowths = this.generateStatGrowths(newUnit.raceAndGender);
			classInfo = this.pickClass(newUnit.raceAndGender, newUnit.statGrowths, new List<string>(), charLevel);
			newUnit.charClass = classInfo.name;
		}
		// This is the same level arithmetic as in generateGeneric, computed once the class is
		// known.
		int promotedClassMinLvl = classInfo.reqLvl.min + charLevel - 2;
		int extraLevels = classInfo.reqLvl.min - 1;
		// The base class is looked up through getBaseClassForClass, and a name not in its table
		// stays as it is.
		newUnit.baseClass = this.getBaseClassForClass(newUnit.charClass);
		// Trait growthFX entries adjust the growths first; the class's growth modifiers then
		// apply, and negative growths are finally raised to 0.
		newUnit.statGrowths = this.adjustGrowthsByClassEtAl(newUnit.statGrowths, classInfo, newUnit.raceAndGender, newUnit.physicalAttributes, newUnit.personalityAttributes);
		// Starting stats follow the positive growths, then the universal, class and species base
		// modifiers.
		newUnit.stats = this.generateStats(newUnit.raceAndGender, classInfo, newUnit.statGrowths, salaryVariance);
		// Each trait's baseStatFX then adjusts an existing stat, physical traits before
		// personality traits.
		newUnit.stats = this.adjustStats(newUnit.stats, newUnit.physicalAttributes, newUnit.personalityAttributes);
		// startingStats snapshots the stats after trait adjustments and before levelling.
		newUnit.startingStats = Util.cloneDictionaryStringInt(newUnit.stats);
		newUnit.moveType = this.generateMoveType(newUnit.raceAndGender);
		newUnit.moveSound = this.generateMoveSound(newUnit.raceAndGender, newUnit.baseClass);
		newUnit.spriteSet = this.generateSpriteSet(classInfo, newUnit.raceAndGender);
		newUnit.defaultSkillAnim = this.getDefaultSkillAnim(newUnit.charClass);
		// Non-generic portraits are assembled from random numbered parts per race, which
		// determineGenes below relies on.
		newUnit.portrait = this.generatePortrait(newUnit.charName, classInfo, newUnit.raceAndGender, false);
		// Genes are read from one numbered portrait part, so they have to follow portrait
		// generation.
		newUnit.genes = this.determineGenes(newUnit.portrait);
		newUnit.voiceSet = this.generateVoiceSet(newUnit.raceAndGender);
		floatRng pitchRange = new floatRng(0.8f, 1.2f);
		newUnit.voicePitch = pitchRange.ChooseFromRange();
		// The order here matters. The class lists are turned into a progression, then skills
		// granted by the life skill and traits are inserted, then the starting count is raised by
		// the number of granted skills, and only then are learn levels assigned. That way the
		// granted skills land among the level-1 entries.
		newUnit.skillProgression = this.generateSkillProgression(newUnit.raceAndGender, classInfo, newUnit.stats, null, null, null);
		// The pre-boost Starting Skills value is passed in as the earliest position for tier-1
		// insertions.
		newUnit.skillProgression = this.adjustSkillProgression(newUnit.skillProgression, newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill, newUnit.stats["Starting Skills"]);
		// This adds one for each '/'-separated name in any gainSkill value; for example, a trait
		// with Dodge/Parry adds 2.
		newUnit.stats["Starting Skills"] += this.boostNumOfStartingSkills(newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill);
		// The boosted Starting Skills count decides how many leading entries are learned at level
		// 1.
		newUnit.skillProgression = this.learnSkillsAtLevels(newUnit.stats["Starting Skills"], 1, newUnit.skillProgression, newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill, classInfo.skillProgressionSpecific);
		// Biography details and relatives are skipped for Golems, Spirits and when the running
		// game has one particular name.
		if (newUnit.raceAndGender[0] != "Golem" && newUnit.raceAndGender[0] != "Spirit" && Util.getGameName() != "Telepath Tactics Liberated")
		{
			newUnit.bioDetails = this.pickBioDetails(newUnit.raceAndGender, newUnit.baseClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.physicalAttributes, newUnit.personalityAttributes);
			// Relatives are created only from the raised-by and siblings details chosen just
			// above.
			newUnit.NPCs = this.generateNPCs(newUnit.charName, newUnit.raceAndGender, newUnit.bioDetails);
		}
		// Tags come from the life skill and traits, and caller tags are then added on top.
		newUnit.tags = this.generateTags(newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill);
		if (tags != null)
		{
			newUnit.addTags(tags, -1);
		}
		if (triggers != null)
		{
			newUnit.addTriggers(triggers);
		}
		// Camp activities start from a per-race base list, and the life skill, traits and likes
		// can append more.
		newUnit.campActivities = this.generateCampActivities(newUnit.raceAndGender, newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill, newUnit.thingsLiked);
		// Golems and Spirits start immune to Poisoned; the life skill and traits can add more
		// immunities.
		newUnit.statFXImmunities = this.generateStatFXImmunities(newUnit.raceAndGender, newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill);
		// Unlike generateGeneric, the leveler gets the character's tags and its adjusted growths.
		CharLeveler leveler = new CharLeveler();
		if (promotedClassMinLvl < 1)
		{
			leveler.getStartingSkillsAndMasteries(newUnit.stats, newUnit.stats, newUnit.statGrowths, new List<string>(), new List<string>(), new List<string>(), newUnit.tags, newUnit.skillProgression, 1);
		}
		else
		{
			leveler.levelUp(promotedClassMinLvl, newUnit.stats, newUnit.stats, newUnit.statGrowths, new List<string>(), new List<string>(), new List<string>(), newUnit.tags, newUnit.skillProgression, Util.formatNewUnitData(), true);
		}
		// The same copy-back, promotion and salary steps as in generateGeneric follow, applied to
		// this character.
		newUnit.stats = leveler.stats;
		newUnit.baseStats = Util.cloneDictionaryStringInt(newUnit.stats);
		newUnit.skillProgression = leveler.skillProgression;
		newUnit.skills = leveler.skills;
		newUnit.masteries = leveler.masteries;
		newUnit.counterAttacks = leveler.counterAttacks;
		newUnit.tags = leveler.tags;
		if (extraLevels > 0)
		{
			newUnit.stats["Level"] -= extraLevels;
			newUnit.baseStats["Level"] -= extraLevels;
			newUnit.stats["PromotionLevels"] += extraLevels;
			newUnit.baseStats["PromotionLevels"] += extraLevels;
		}
		if (newUnit.raceAndGender[0] == "Golem" || newUnit.raceAndGender[0] == "Spirit")
		{
			newUnit.stats["Salary"] = 0;
		}
		else
		{
			newUnit.stats["Salary"] = Util.calculateSalary(newUnit.raceAndGender, newUnit.charClass, newUnit.baseStats, newUnit.stats["PromotionLevels"], salaryPercentageMultiplier);
		}
		newUnit.baseStats["Salary"] = newUnit.stats["Salary"];
		if (newUnit.stats["Level"] > charLevel)
		{
			newUnit.stats["PromotionLevels"] = newUnit.stats["Level"] - charLevel;
			newUnit.baseStats["PromotionLevels"] = newUnit.stats["Level"] - charLevel;
			newUnit.stats["Level"] = charLevel;
			newUnit.baseStats["Level"] = charLevel;
		}
		// Inventory uses the life skill, so its starting item and economic-class quality apply.
		newUnit.inventory = this.generateInventory(newUnit.raceAndGender, classInfo, newUnit.lifeSkill, forceInv, generateInv, generateInvMaterials, generateInvQuality);
		newUnit.equipment = this.generateEquipmentReference(newUnit.inventory, newUnit.masteries);
		// These defaults are kept for Golems, which get no tic or laugh lookup. Both are two-entry
		// lists, and later text processing reads element 0 of each.
		List<string> ticLine = new List<string>
		{
			"...",
			"Char1 stands impassively"
		};
		List<string> laughLine = new List<string>
		{
			" [Char1 beeps in acknowledgement.] ",
			"Char1 beeps in acknowledgement"
		};
		// Spirits still get a tic and laugh picked; only Golems keep the defaults.
		if (newUnit.raceAndGender[0] != "Golem")
		{
			ticLine = this.pickTic(newUnit.charName, newUnit.raceAndGender, newUnit.lifeSkill, newUnit.charClass, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes);
			laughLine = this.pickLaugh(newUnit.charName, newUnit.raceAndGender, newUnit.lifeSkill, newUnit.charClass, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes);
		}
		newUnit.tic = ticLine;
		newUnit.laugh = laughLine;
		// Expletives are picked for every race, including Golems, and fall back to Wow when none
		// matches.
		newUnit.expletive = this.pickExpletive(newUnit.charName, newUnit.raceAndGender, newUnit.lifeSkill, newUnit.charClass, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails);
		// Likes are run through the same text processing as dialogue, so their text is rebuilt
		// with this character's name, race, tic, laugh and life skill.
		if (newUnit.thingsLiked != null)
		{
			newUnit.thingsLiked = Util.processGeneratedDialogue(newUnit.thingsLiked, newUnit.charName, newUnit.raceAndGender, newUnit.tic[0], newUnit.laugh[0], newUnit.lifeSkill, newUnit.thingsLiked, 0, true, false);
		}
		// The dialogue list is reset before adding lines, so the unit holds only the lines picked
		// below.
		newUnit.dialogueSentences = new List<Dictionary<string, string>>();
		// The first argument is how many distinct lines of that type to pick. A type with too few
		// matching entries yields fewer lines, possibly none.
		newUnit.addDialogue(this.pickDialogue(2, "Greeting", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Greeting Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Info Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(3, "Deployment", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(3, "Attack", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Heal", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Build", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(3, "Victory", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(1, "Defeat", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(1, "Defeat Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(1, "Friendly Fire Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		// Hobby, like, nickname, background and secret lines are only for races other than Golem
		// and Spirit, which have no likes or bio details.
		if (newUnit.raceAndGender[0] != "Golem" && newUnit.raceAndGender[0] != "Spirit")
		{
			newUnit.addDialogue(this.pickDialogue(1, "Hobby", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Like", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(2, "Nickname", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Background Family", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Background What", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Background Where", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Secret", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		}
		// Stays null for Golems, which then skip every step that would use it.
		List<Dictionary<string, string>> adjustedPersonalityAttributes = null;
		if (newUnit.raceAndGender[0] != "Golem")
		{
			// The dominant trait is whichever of the first two personality traits the chosen lines
			// require most, weighted by line type.
			List<string> facialExpChecks = this.pickFacialExpression(newUnit.raceAndGender, newUnit.personalityAttributes, newUnit.charClass, newUnit.dialogueSentences, newUnit.isAHealer());
			string dominantPersonalityTrait = facialExpChecks[0];
			adjustedPersonalityAttributes = Util.cloneListDictionaryStringString(newUnit.personalityAttributes, dominantPersonalityTrait);
		}
		// This default player reference is kept for Golems. Other races replace it below.
		newUnit.playerRef = "operator";
		if (newUnit.raceAndGender[0] != "Golem")
		{
			newUnit.addDialogue(this.pickDialogue(1, "Approach", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(2, "Approach 2", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Teach", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Teach Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			Dictionary<string, string> playerRefDictionary = this.pickPlayerRef(newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails);
			// An empty dictionary means no term matched, so a fixed fallback term is used and an
			// error is logged. When a term matched but has no txt key, TryGetValue sets playerRef
			// to null.
			if (playerRefDictionary.Count > 0)
			{
				playerRefDictionary.TryGetValue("txt", out newUnit.playerRef);
			}
			else
			{
				newUnit.playerRef = "Commander";
				Logger.Log("ERROR: could not generate a player reference! set newUnit.playerRef = " + newUnit.playerRef);
			}
		}
		// Relationship maps start empty.
		newUnit.familiarity = new Dictionary<int, int>();
		newUnit.friendship = new Dictionary<int, int>();
		newUnit.romance = new Dictionary<int, int>();
		newUnit.coords = new List<int>
		{
			0,
			0,
			0
		};
		newUnit.statusEffects = new List<StatusEffect>();
		newUnit.triggers = new List<string>();
		newUnit.skillsUsed = new List<string>();
		// Light settings are copied when the species has one, as in generateGeneric.
		Species speciesInfo = Util.getSpecies(newUnit.raceAndGender[0]);
		if (speciesInfo.selfLight != null)
		{
			newUnit.selfLight = speciesInfo.selfLight;
			newUnit.selfLightAnim = speciesInfo.selfLightAnim;
		}
		// The ID is taken only after every generation step has run.
		newUnit.uniqueID = UniqueID.nextCharID();
		// Recording this character's life skill and personality makes pickLifeSkill and
		// pickPersonalityAttributes avoid them for the characters that follow.
		Util.updateLastLifeSkills(newUnit.lifeSkill);
		Util.updateLastPersonalities(newUnit.personalityAttributes);
		return newUnit;
	}

	/// <summary>
	/// Rolls a recruit's mechanical data and look. That covers race, gender, name, life skill,
	/// traits, class (skipping excludedClasses), growths, stats, skills, level, portrait,
	/// expression, voice, inventory and salary. Likes, dialogue, biography, tics and relatives are
	/// left for convertRecruitToCharacter. Unlike generateChar, there is no default for a null race
	/// list and no import call, so data must already be loaded.
	/// </summary>
	public Recruit generateRecruit(List<string> potentialRaces, int baseLvl, int lvlSpread, List<string> excludedClasses, int salaryPercentageMultiplier, int salaryVariance, List<string> usedNames)
	{
		Logger.Log("---------------------------------------------------");
		Logger.Log(string.Concat(new string[]
		{
			"running generateRecruit(); baseLvl = ",
			baseLvl.ToString(),
			", lvlSpread = ",
			lvlSpread.ToString()
		}));
		Recruit recruiteeData = new Recruit();
		// Race and gender go through the balanced picker, which updates Util's male and female
		// counts.
		recruiteeData.raceAndGender = this.pickRaceAndGender(potentialRaces);
		// usedNames replaces excludedNames unconditionally, even when it is null, and it stays in
		// place for later calls.
		this.excludedNames = usedNames;
		recruiteeData.charName = this.generateName(recruiteeData.raceAndGender);
		recruiteeData.lifeSkill = this.pickLifeSkill(recruiteeData.raceAndGender);
		// Level bounds are baseLvl and baseLvl + lvlSpread; for example, 3 and 2 pass 3 and 5. The
		// life skill's gainLevel is then added.
		int charLevel = this.getStartingLevel(baseLvl, baseLvl + lvlSpread, recruiteeData.lifeSkill);
		recruiteeData.physicalAttributes = this.pickPhysicalAttributes(recruiteeData.raceAndGender, recruiteeData.lifeSkill);
		recruiteeData.personalityAttributes = this.pickPersonalityAttributes(recruiteeData.raceAndGender);
		// Recruits add to the recent life-skill and personality trackers only while each holds
		// fewer than 12 entries. generateChar and convertRecruitToCharacter record them every
		// time.
		if (Util.lastLifeSkills.Count < 12)
		{
			Util.updateLastLifeSkills(recruiteeData.lifeSkill);
		}
		if (Util.lastPersonalities.Count < 12)
		{
			Util.updateLastPersonalities(recruiteeData.personalityAttributes);
		}
		// Race-based growths are rolled before the class, so getPotentialClasses can check class
		// growth requirements against them.
		recruiteeData.statGrowths = this.generateStatGrowths(recruiteeData.raceAndGender);
		// excludedClasses is removed from the candidates, and recently used classes are dropped
		// while more than one candidate remains.
		CharClass classInfo = this.pickClass(recruiteeData.raceAndGender, recruiteeData.statGrowths, excludedClasses, charLevel);
		recruiteeData.charClass = classInfo.name;
		recruiteeData.baseClass = this.getBaseClassForClass(recruiteeData.charClass);
		// Physical and personality growthFX entries apply, then the class's growth modifiers.
		recruiteeData.statGrowths = this.adjustGrowthsByClassEtAl(recruiteeData.statGrowths, classInfo, recruiteeData.raceAndGender, recruiteeData.physicalAttributes, recruiteeData.personalityAttributes);
		recruiteeData.stats = this.generateStats(recruiteeData.raceAndGender, classInfo, recruiteeData.statGrowths, salaryVariance);
		recruiteeData.stats = this.adjustStats(recruiteeData.stats, recruiteeData.physicalAttributes, recruiteeData.personalityAttributes);
		recruiteeData.startingStats = Util.cloneDictionaryStringInt(recruiteeData.stats);
		int promotedClassMinLvl = classInfo.reqLvl.min + charLevel - 2;
		int extraLevels = classInfo.reqLvl.min - 1;
		// The progression steps are the same as in generateChar: build, insert granted skills,
		// boost the starting count, then assign levels.
		recruiteeData.skillProgression = this.generateSkillProgression(recruiteeData.raceAndGender, classInfo, recruiteeData.stats, null, null, null);
		recruiteeData.skillProgression = this.adjustSkillProgression(recruiteeData.skillProgression, recruiteeData.physicalAttributes, recruiteeData.personalityAttributes, recruiteeData.lifeSkill, recruiteeData.stats["Starting Skills"]);
		recruiteeData.stats["Starting Skills"] += this.boostNumOfStartingSkills(recruiteeData.physicalAttributes, recruiteeData.personalityAttributes, recruiteeData.lifeSkill);
		recruiteeData.skillProgression = this.learnSkillsAtLevels(recruiteeData.stats["Starting Skills"], 1, recruiteeData.skillProgression, recruiteeData.physicalAttributes, recruiteeData.personalityAttributes, recruiteeData.lifeSkill, classInfo.skillProgressionSpecific);
		// Tags are built before levelling because the leveler receives and returns them.
		recruiteeData.tags = this.generateTags(recruiteeData.physicalAttributes, recruiteeData.personalityAttributes, recruiteeData.lifeSkill);
		// Unlike the other generators, the recruit's own skills, masteries and counterattack lists
		// are passed to the leveler instead of fresh empty lists.
		CharLeveler leveler = new CharLeveler();
		if (promotedClassMinLvl < 1)
		{
			leveler.getStartingSkillsAndMasteries(recruiteeData.stats, recruiteeData.stats, recruiteeData.statGrowths, recruiteeData.skills, recruiteeData.masteries, recruiteeData.counterAttacks, recruiteeData.tags, recruiteeData.skillProgression, 1);
		}
		else
		{
			leveler.levelUp(promotedClassMinLvl, recruiteeData.stats, recruiteeData.stats, recruiteeData.statGrowths, recruiteeData.skills, recruiteeData.masteries, recruiteeData.counterAttacks, recruiteeData.tags, recruiteeData.skillProgression, Util.formatNewUnitData(), true);
		}
		recruiteeData.stats = leveler.stats;
		recruiteeData.baseStats = Util.cloneDictionaryStringInt(recruiteeData.stats);
		recruiteeData.skillProgression = leveler.skillProgression;
		recruiteeData.skills = leveler.skills;
		recruiteeData.masteries = leveler.masteries;
		recruiteeData.counterAttacks = leveler.counterAttacks;
		recruiteeData.tags = leveler.tags;
		if (extraLevels > 0)
		{
			recruiteeData.stats["Level"] -= extraLevels;
			recruiteeData.baseStats["Level"] -= extraLevels;
			recruiteeData.stats["PromotionLevels"] += extraLevels;
			recruiteeData.baseStats["PromotionLevels"] += extraLevels;
		}
		// Move type and sound, sprites and portrait are chosen after levelling; they do not depend
		// on stats.
		recruiteeData.moveType = this.generateMoveType(recruiteeData.raceAndGender);
		recruiteeData.moveSound = this.generateMoveSound(recruiteeData.raceAndGender, recruiteeData.baseClass);
		recruiteeData.spriteSet = this.generateSpriteSet(classInfo, recruiteeData.raceAndGender);
		recruiteeData.defaultSkillAnim = this.getDefaultSkillAnim(recruiteeData.charClass);
		// The recruit portrait is non-generic, so it is built from random parts.
		// convertRecruitToCharacter later reads its genes from these parts.
		recruiteeData.portrait = this.generatePortrait(recruiteeData.charName, classInfo, recruiteeData.raceAndGender, false);
		// The recruit's expression comes from one of its two traits at random.
		// pickPersonalityAttributes can return fewer than two; then the first trait is used alone.
		if (recruiteeData.raceAndGender[0] != "Golem")
		{
			string firstPersonalityTrait = "";
			string secondPersonalityTrait = "";
			if (recruiteeData.personalityAttributes.Count > 0)
			{
				recruiteeData.personalityAttributes[0].TryGetValue("name", out firstPersonalityTrait);
			}
			if (recruiteeData.personalityAttributes.Count > 1)
			{
				recruiteeData.personalityAttributes[1].TryGetValue("name", out secondPersonalityTrait);
			}
			else
			{
				secondPersonalityTrait = firstPersonalityTrait;
			}
			recruiteeData.defaultFacialExpression = Util.getFacialExpressionFromPersonalityTrait(Util.pickFromAmongStrings(new List<string>
			{
				firstPersonalityTrait,
				secondPersonalityTrait
			}));
		}
		// Voice pitch is a random factor from floatRng's 0.8 to 1.2 range.
		recruiteeData.voiceSet = this.generateVoiceSet(recruiteeData.raceAndGender);
		floatRng pitchRange = new floatRng(0.8f, 1.2f);
		recruiteeData.voicePitch = pitchRange.ChooseFromRange();
		// Recruits always get a generated kit with the default materials and base quality 0, which
		// the life skill's economic class can raise.
		recruiteeData.inventory = this.generateInventory(recruiteeData.raceAndGender, classInfo, recruiteeData.lifeSkill, null, true, "", 0);
		recruiteeData.equipment = this.generateEquipmentReference(recruiteeData.inventory, recruiteeData.masteries);
		// Salary is computed for every race here, and convertRecruitToCharacter sets it to 0 for
		// Golems and Spirits.
		recruiteeData.stats["Salary"] = Util.calculateSalary(recruiteeData.raceAndGender, recruiteeData.charClass, recruiteeData.baseStats, recruiteeData.stats["PromotionLevels"], salaryPercentageMultiplier);
		recruiteeData.baseStats["Salary"] = recruiteeData.stats["Salary"];
		// The excess over the rolled level is turned into PromotionLevels, as in the other
		// generators, but after salary has been set.
		if (recruiteeData.stats["Level"] > charLevel)
		{
			recruiteeData.stats["PromotionLevels"] = recruiteeData.stats["Level"] - charLevel;
			recruiteeData.baseStats["PromotionLevels"] = recruiteeData.stats["Level"] - charLevel;
			recruiteeData.stats["Level"] = charLevel;
			recruiteeData.baseStats["Level"] = charLevel;
		}
		return recruiteeData;
	}

	/// <summary>
	/// Completes a recruit as a full LoadedCharacter. The recruit's fields go into a SavedCharacter
	/// with defaults for everything else, and that is converted into a LoadedCharacter. Biography,
	/// relatives, camp activities, immunities, tic, laugh, expletive, likes, nickname threshold,
	/// dialogue, expression and player reference are then filled in. The method ends by adding a
	/// recruited memory and recording the life skill and personality in Util's trackers.
	/// </summary>
	public LoadedCharacter convertRecruitToCharacter(Recruit rec)
	{
		Logger.Log("running convertRecruitToCharacter()");
		string newFaction = "Plundercorps";
		List<float> customSpriteData = new List<float>();
		// Golems and Spirits have their salary zeroed on the recruit itself, in both stat
		// dictionaries, before it is copied.
		if (rec.raceAndGender[0] == "Golem" || rec.raceAndGender[0] == "Spirit")
		{
			rec.stats["Salary"] = 0;
			rec.baseStats["Salary"] = 0;
		}
		// The ID is taken here and passed into the SavedCharacter constructor.
		int nextID = UniqueID.nextCharID();
		SavedCharacter tempUnit = new SavedCharacter();
		// In this long positional call the recruit's identity, look, stats, skills, growths,
		// traits and voice go in. Status effects, relations, moods and similar collections start
		// empty, while the faction, facing Down and coordinates 0,0,0 are fixed. Genes are read
		// here from the recruit's portrait parts.
		tempUnit.construct(nextID, -1, -1, "", rec.category, false, 0f, false, true, false, false, rec.charName, rec.raceAndGender, this.determineGenes(rec.portrait), rec.charClass, rec.charClass, rec.spriteSet, rec.defaultSkillAnim, "", customSpriteData, "", false, rec.portrait, rec.defaultFacialExpression, 0, newFaction, "Down", new List<int>
		{
			0,
			0,
			0
		}, rec.physicalAttributes, rec.moveSound, rec.moveType, rec.moveType, rec.inventory, rec.equipment, rec.stats, rec.baseStats, rec.startingStats, new List<StatusEffect>(), new Dictionary<string, int>(), rec.skills, new List<string>(), new List<string>(), new List<SkillTracker>(), 0, new List<Passive>(), false, false, rec.masteries, rec.counterAttacks, rec.statGrowths, rec.skillProgression, rec.tags, new List<string>(), rec.lifeSkill, rec.personalityAttributes, null, null, null, null, null, null, rec.memories, new List<string>(), new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, string>(), new Dictionary<int, string>(), new List<Mood>(), 0, "", new List<string>(), new List<string>(), new List<string>(), rec.voiceSet, rec.voicePitch);
		LoadedCharacter newUnit = new LoadedCharacter();
		// convert fills the LoadedCharacter from the SavedCharacter. The steps below then add what
		// the recruit never had.
		newUnit.convert(tempUnit);
		// Bio details and relatives are skipped for Golems, Spirits and the one named game, as in
		// generateChar.
		if (newUnit.raceAndGender[0] != "Golem" && newUnit.raceAndGender[0] != "Spirit" && Util.getGameName() != "Telepath Tactics Liberated")
		{
			newUnit.bioDetails = this.pickBioDetails(newUnit.raceAndGender, newUnit.baseClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.physicalAttributes, newUnit.personalityAttributes);
			newUnit.NPCs = this.generateNPCs(newUnit.charName, newUnit.raceAndGender, newUnit.bioDetails);
		}
		newUnit.campActivities = this.generateCampActivities(newUnit.raceAndGender, newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill, newUnit.thingsLiked);
		newUnit.statFXImmunities = this.generateStatFXImmunities(newUnit.raceAndGender, newUnit.physicalAttributes, newUnit.personalityAttributes, newUnit.lifeSkill);
		// These are the Golem defaults, and all other races replace both below.
		List<string> ticLine = new List<string>
		{
			"...",
			"Char1 stands impassively"
		};
		List<string> laughLine = new List<string>
		{
			" [Char1 beeps in acknowledgement.] ",
			"Char1 beeps in acknowledgement"
		};
		if (newUnit.raceAndGender[0] != "Golem")
		{
			ticLine = this.pickTic(newUnit.charName, newUnit.raceAndGender, newUnit.lifeSkill, newUnit.charClass, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes);
			laughLine = this.pickLaugh(newUnit.charName, newUnit.raceAndGender, newUnit.lifeSkill, newUnit.charClass, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes);
		}
		newUnit.tic = ticLine;
		newUnit.laugh = laughLine;
		newUnit.expletive = this.pickExpletive(newUnit.charName, newUnit.raceAndGender, newUnit.lifeSkill, newUnit.charClass, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails);
		// Likes are picked only now, after the biography, camp activities, tic, laugh and
		// expletive were chosen with whatever likes the converted unit already had.
		newUnit.thingsLiked = this.pickThingsLiked(newUnit.raceAndGender);
		if (newUnit.thingsLiked != null)
		{
			newUnit.thingsLiked = Util.processGeneratedDialogue(newUnit.thingsLiked, newUnit.charName, newUnit.raceAndGender, newUnit.tic[0], newUnit.laugh[0], newUnit.lifeSkill, newUnit.thingsLiked, 0, true, false);
		}
		// The nickname threshold is the rounded mean of the recruit's traits' positive nickThresh
		// values.
		newUnit.nickThresh = this.generateNicknameThreshold(newUnit.personalityAttributes);
		// The dialogue list is reset before the same fixed set of line types as generateChar is
		// added.
		newUnit.dialogueSentences = new List<Dictionary<string, string>>();
		newUnit.addDialogue(this.pickDialogue(2, "Greeting", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Greeting Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Info Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(3, "Deployment", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(3, "Attack", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Heal", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(2, "Build", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(3, "Victory", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(1, "Defeat", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(1, "Defeat Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		newUnit.addDialogue(this.pickDialogue(1, "Friendly Fire Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		if (newUnit.raceAndGender[0] != "Golem" && newUnit.raceAndGender[0] != "Spirit")
		{
			newUnit.addDialogue(this.pickDialogue(1, "Hobby", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Like", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(2, "Nickname", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Background Family", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Background What", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Background Where", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Secret", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, newUnit.personalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
		}
		List<Dictionary<string, string>> adjustedPersonalityAttributes = null;
		// The expression starts empty, and non-Golems get the one tied to their dominant trait.
		// This replaces the expression generateRecruit picked, which was passed into the
		// constructor.
		newUnit.defaultFacialExpression = "";
		if (newUnit.raceAndGender[0] != "Golem")
		{
			List<string> facialExpChecks = this.pickFacialExpression(newUnit.raceAndGender, newUnit.personalityAttributes, newUnit.charClass, newUnit.dialogueSentences, newUnit.isAHealer());
			string dominantPersonalityTrait = facialExpChecks[0];
			newUnit.defaultFacialExpression = facialExpChecks[1];
			adjustedPersonalityAttributes = Util.cloneListDictionaryStringString(newUnit.personalityAttributes, dominantPersonalityTrait);
		}
		// The default player reference is kept for Golems. Others replace it with a picked term's
		// txt.
		newUnit.playerRef = "operator";
		if (newUnit.raceAndGender[0] != "Golem")
		{
			newUnit.addDialogue(this.pickDialogue(1, "Approach", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(2, "Approach 2", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Teach", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			newUnit.addDialogue(this.pickDialogue(1, "Teach Response", newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails));
			// Missing approach or teach lines are only logged, and the unit is still returned.
			if (!newUnit.hasDialogueOfType("Approach"))
			{
				Logger.Log("ERROR: could not generate Approach dialogue for " + newUnit.getName() + "!");
			}
			if (!newUnit.hasDialogueOfType("Approach 2"))
			{
				Logger.Log("ERROR: could not generate Approach 2 dialogue for " + newUnit.getName() + "!");
			}
			if (!newUnit.hasDialogueOfType("Teach"))
			{
				Logger.Log("ERROR: could not generate Teach dialogue for " + newUnit.getName() + "!");
			}
			if (!newUnit.hasDialogueOfType("Teach Response"))
			{
				Logger.Log("ERROR: could not generate Teach Response dialogue for " + newUnit.getName() + "!");
			}
			// The player reference is picked against the personality copy built from the dominant
			// trait, like the approach and teach lines above.
			Dictionary<string, string> playerRefDictionary = this.pickPlayerRef(newUnit.raceAndGender, newUnit.charClass, newUnit.lifeSkill, newUnit.thingsLiked, adjustedPersonalityAttributes, newUnit.physicalAttributes, newUnit.bioDetails);
			if (playerRefDictionary.Count > 0)
			{
				playerRefDictionary.TryGetValue("txt", out newUnit.playerRef);
			}
			else
			{
				newUnit.playerRef = "Commander";
				Logger.Log("ERROR: could not generate a player reference! set newUnit.playerRef = " + newUnit.playerRef);
			}
		}
		// Relationship maps and runtime lists start empty.
		newUnit.familiarity = new Dictionary<int, int>();
		newUnit.friendship = new Dictionary<int, int>();
		newUnit.romance = new Dictionary<int, int>();
		newUnit.coords = new List<int>
		{
			0,
			0,
			0
		};
		newUnit.statusEffects = new List<StatusEffect>();
		newUnit.triggers = new List<string>();
		newUnit.skillsUsed = new List<string>();
		// Immunities are computed again from the recruit's own fields, replacing the list set
		// after conversion.
		newUnit.statFXImmunities = this.generateStatFXImmunities(rec.raceAndGender, rec.physicalAttributes, rec.personalityAttributes, rec.lifeSkill);
		Species speciesInfo = Util.getSpecies(rec.raceAndGender[0]);
		if (speciesInfo.selfLight != null)
		{
			newUnit.selfLight = speciesInfo.selfLight;
			newUnit.selfLightAnim = speciesInfo.selfLightAnim;
		}
		// A recruited memory is added with the current scene and one feeling picked at random from
		// happy and wistful.
		newUnit.addMemory("recruited", Util.currScene, "", -1, Util.pickFromString("happy/wistful", '/'));
		Util.updateLastLifeSkills(newUnit.lifeSkill);
		Util.updateLastPersonalities(newUnit.personalityAttributes);
		return newUnit;
	}

	/// <summary>
	/// Maps each equipment slot to the ID of the item placed there, starting from Util's default
	/// slot map. An item is equipped only if its slot name is already a key in that map, its ID is
	/// above -1, and Util.isStringInList passes its required mastery against the unit's masteries.
	/// A later item for the same slot overwrites an earlier one, so the last qualifying inventory
	/// entry wins.
	/// </summary>
	public Dictionary<string, int> generateEquipmentReference(List<Item> inventory, List<string> masteries)
	{
		Dictionary<string, int> equipmentReference = Util.getDefaultEquipment();
		foreach (Item item in inventory)
		{
			if (item.useableWith != null && item.itemID > -1 && equipmentReference.ContainsKey(item.useableWith) && Util.isStringInList(masteries, item.masteriesReq))
			{
				equipmentReference[item.useableWith] = item.itemID;
			}
		}
		return equipmentReference;
	}

	/// <summary>
	/// Lists the item names generateInventory would create, as strings rather than items: the life
	/// skill's startingItem first, then each class inventory entry. Entries with '/' are resolved
	/// by a random pick, and entries that come out as Nothing are skipped.
	/// </summary>
	public List<string> getRawGeneratedInv(List<string> raceAndGender, CharClass charClassInfo, Dictionary<string, string> _lifeSkill = null)
	{
		List<string> generatedInventoryItems = new List<string>();
		string startItem = null;
		if (_lifeSkill != null)
		{
			_lifeSkill.TryGetValue("startingItem", out startItem);
		}
		if (startItem != null)
		{
			generatedInventoryItems.Add(startItem);
		}
		for (int i = 0; i < charClassInfo.generatedInventoryItems.Count; i++)
		{
			string currItem = charClassInfo.generatedInventoryItems[i];
			// A slash-separated entry such as Sword/Axe/Nothing picks one option at random, and
			// picking Nothing gives no item for that entry.
			if (currItem.Contains("/"))
			{
				currItem = Util.pickFromString(currItem, '/');
			}
			if (currItem != "Nothing")
			{
				generatedInventoryItems.Add(currItem);
			}
		}
		return generatedInventoryItems;
	}

	/// <summary>
	/// Builds a unit's item list. Forced items are only examined in the block below. When
	/// shouldGenerateInv is set, the life skill's starting item and each class inventory entry are
	/// generated with the chosen materials and quality. Items that ItemGen returns as null are left
	/// out. Each created item is logged with its source.
	/// </summary>
	public List<Item> generateInventory(List<string> raceAndGender, CharClass charClassInfo, Dictionary<string, string> _lifeSkill, string forceItems, bool shouldGenerateInv, string generateInvMaterials = "", int generateInvQuality = 0)
	{
		List<Item> generatedInventory = new List<Item>();
		List<string> forcedEquipTypes = new List<string>();
		// A forced list of null, empty or None is ignored.
		if (forceItems != null && forceItems.Length > 0 && forceItems != "None")
		{
			Logger.Log("forced items detected in generateInventory()! forceItems = " + forceItems);
			List<string> fItemsList = Util.splitString(forceItems, '/');
			for (int i = 0; i < fItemsList.Count; i++)
			{
				// Each '/'-separated forced entry is cut at its first '|', and any [E] marker is
				// removed before the name goes to ItemGen. The resulting item is then classed as
				// Armor, Helm or Shield from its slot and mastery.
				Item currItem = ItemGen.generateItem(Util.splitString(fItemsList[i], '|')[0].Replace("[E]", ""), "", -1, null);
				if (currItem.useableWith == "Torso" && currItem.masteriesReq.Contains("Armor"))
				{
					forcedEquipTypes.Add("Armor");
				}
				else if (currItem.useableWith == "Head" && currItem.masteriesReq.Contains("Armor"))
				{
					forcedEquipTypes.Add("Helm");
				}
				else if (currItem.useableWith == "Off Hand" && currItem.masteriesReq.Contains("Shield"))
				{
					forcedEquipTypes.Add("Shield");
				}
			}
		}
		if (shouldGenerateInv)
		{
			int invQuality = 0;
			// These are the default '/'-separated materials passed to ItemGen when the caller
			// gives none.
			string invMaterials = "Bronze/Bronze/Iron/Soft Leather/Soft Leather/Soft Leather/Boiled Leather";
			if (generateInvMaterials != "")
			{
				invMaterials = generateInvMaterials;
			}
			// Quality is the caller's value when positive, otherwise 0. A life skill with an
			// economic class then overrides either value through Util.economicClassToInt.
			if (generateInvQuality > 0)
			{
				invQuality = generateInvQuality;
			}
			string startItem = null;
			string economicClass = null;
			if (_lifeSkill != null)
			{
				_lifeSkill.TryGetValue("startingItem", out startItem);
				_lifeSkill.TryGetValue("class", out economicClass);
			}
			if (economicClass != null)
			{
				invQuality = Util.economicClassToInt(economicClass);
			}
			// The starting item comes first in the list, ahead of the class kit.
			if (startItem != null)
			{
				Item startItemToCreate = ItemGen.generateItem(startItem, invMaterials, invQuality, null);
				if (startItemToCreate != null)
				{
					generatedInventory.Add(startItemToCreate);
				}
			}
			// The class kit uses the same '/' choice and Nothing skip as getRawGeneratedInv, so
			// both lists follow the same rules but are rolled separately.
			for (int j = 0; j < charClassInfo.generatedInventoryItems.Count; j++)
			{
				string currItem = charClassInfo.generatedInventoryItems[j];
				if (currItem.Contains("/"))
				{
					currItem = Util.pickFromString(currItem, '/');
				}
				if (currItem != "Nothing")
				{
					Item itemToCreate = ItemGen.generateItem(currItem, invMaterials, invQuality, null);
					if (itemToCreate != null)
					{
						generatedInventory.Add(itemToCreate);
					}
				}
			}
		}
		using (List<Item>.Enumerator enumerator4 = generatedInventory.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				Item item = enumerator4.Current;
				Logger.Log(string.Concat(new string[]
				{
					"- CharGen inventory item created: ",
					item.itemName,
					", generated from ",
					item.generatedFrom
				}));
			}
		}
		return generatedInventory;
	}

	/// <summary>
	/// Rolls a level from minLvl to maxLvl, passing maxLvl + 1 as the upper bound to pickRandomPos,
	/// then adds the life skill's gainLevel. gainLevel is parsed with int.Parse, so a non-numeric
	/// value throws. For example, a roll of 4 and a gainLevel of 2 give 6, even if maxLvl is 5.
	/// </summary>
	private int getStartingLevel(int minLvl, int maxLvl, Dictionary<string, string> _lifeSkill)
	{
		int startingLevel = Util.pickRandomPos(minLvl, maxLvl + 1);
		Logger.Log("   startingLevel = " + startingLevel.ToString());
		string gainLevel = null;
		if (_lifeSkill != null)
		{
			_lifeSkill.TryGetValue("gainLevel", out gainLevel);
		}
		if (gainLevel != null)
		{
			startingLevel += int.Parse(gainLevel);
		}
		return startingLevel;
	}

	/// <summary>
	/// Assigns a learn level to each progression entry. Blank names are removed first. The first
	/// startWithFirst entries get startingLevel, the next one gets startingLevel + 1, and the rest
	/// are spaced about evenly with a small random jitter. Class-specific entries of the form
	/// level,name are then inserted at their fixed levels. The list passed in is changed in place
	/// and also returned.
	/// </summary>
	public List<SkillProgression> learnSkillsAtLevels(int startWithFirst, int startingLevel, List<SkillProgression> skillProgression, List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes, Dictionary<string, string> _lifeSkill, List<string> skillProgressionSpecific)
	{
		Logger.Log("running learnSkillsAtLevels() in CharGen; startingLevel = " + startingLevel.ToString() + "; startWithFirst = " + startWithFirst.ToString());
		// Walking backwards keeps the remaining indexes valid while blank entries are removed.
		for (int i = skillProgression.Count - 1; i >= 0; i--)
		{
			if (skillProgression[i].skillOrMasteryName == "")
			{
				skillProgression.RemoveAt(i);
				Logger.Log("   removed blank skill from position " + i.ToString() + " in skillProgression");
			}
		}
		// This counts the entries after the one learned at startingLevel + 1. For example, 10
		// entries with 3 starting skills give 10 - 3 - 1 = 6.
		int skillsPastLvl2 = skillProgression.Count - startWithFirst - 1;
		int lvlSpacing = 3;
		if (skillsPastLvl2 > 0)
		{
			// Integer division spreads those entries over roughly 27 levels: 6 entries give 27 / 6
			// = 4, and 10 give 2. With zero or fewer, the default spacing of 3 stays, and more
			// than 27 entries give a spacing of 0.
			lvlSpacing = Mathf.FloorToInt((float)(27 / skillsPastLvl2));
		}
		Logger.Log(string.Concat(new string[]
		{
			"   skillsPastLvl2 = ",
			skillsPastLvl2.ToString(),
			"; lvlSpacing = ",
			lvlSpacing.ToString(),
			"; skillProgression.Count = ",
			skillProgression.Count.ToString()
		}));
		// runningTab is the base level of the last placed entry. It moves by the spacing alone, so
		// jitter never accumulates from one entry to the next.
		int runningTab = startingLevel;
		for (int j = 0; j < skillProgression.Count; j++)
		{
			// Trace with startingLevel 1, 3 starting skills and spacing 4. Entries 0 to 2 get
			// level 1 and entry 3 gets 2. Entry 4 then gets 6 plus jitter and entry 5 gets 10 plus
			// jitter, while runningTab goes 2, 6, 10.
			if (j < startWithFirst)
			{
				skillProgression[j].atLevel = startingLevel;
			}
			else if (j == startWithFirst)
			{
				skillProgression[j].atLevel = startingLevel + 1;
				runningTab = startingLevel + 1;
			}
			else
			{
				// With a spacing above 1, jitter comes from getRandomInt(-1, 2). With a spacing of
				// 1 or 0, it comes from getRandomInt(0, 2), whose lower bound of 0 keeps entries
				// from being placed below runningTab plus the spacing.
				int randomOffset = 0;
				if (lvlSpacing > 1)
				{
					randomOffset = Util.getRandomInt(-1, 2);
				}
				else
				{
					randomOffset = Util.getRandomInt(0, 2);
				}
				skillProgression[j].atLevel = runningTab + lvlSpacing + randomOffset;
				runningTab += lvlSpacing;
			}
			Logger.Log(string.Concat(new string[]
			{
				"   -- learns ",
				skillProgression[j].skillOrMasteryName,
				" at level ",
				skillProgression[j].atLevel.ToString()
			}));
		}
		// Each specific entry is a level and a skill name separated by a comma. Entries without a
		// comma are skipped, and an unparsable level is logged and skipped.
		for (int k = 0; k < skillProgressionSpecific.Count; k++)
		{
			Logger.Log("  adding skill learned at specific level: " + skillProgressionSpecific[k]);
			List<string> specialLvl = Util.splitString(skillProgressionSpecific[k], ',');
			if (specialLvl.Count > 1)
			{
				int lvlLearned = Util.getIntFromString(specialLvl[0]);
				if (lvlLearned > -1)
				{
					// The scan keeps the last index whose level is not above lvlLearned and stops
					// at the first higher level. Insert then goes before that index. For levels 1,
					// 2, 6, 10 and lvlLearned 6, the index is 2, so the new entry lands just
					// before the existing level-6 entry. If the first entry is already higher,
					// index 0 is used.
					int insertionPoint = 0;
					for (int l = 0; l < skillProgression.Count; l++)
					{
						if (skillProgression[l].atLevel > lvlLearned)
						{
							break;
						}
						insertionPoint = l;
					}
					string skillOrMastery = specialLvl[1];
					skillProgression.Insert(insertionPoint, new SkillProgression(lvlLearned, skillOrMastery));
				}
				else
				{
					Logger.Log("ERROR: cannot parse level " + specialLvl[0]);
				}
			}
		}
		return skillProgression;
	}

	/// <summary>
	/// Averages the positive nickThresh values of the given traits. A missing or unparsable value
	/// counts as 0 and is ignored. For example, 30 and 45 average to 37.5, which Mathf.RoundToInt
	/// rounds to 38; halves round to the even neighbour, so 36.5 would give 36. Null traits, or no
	/// positive value, give -1.
	/// </summary>
	private int generateNicknameThreshold(List<Dictionary<string, string>> _personalityAttributes)
	{
		int generatedNickThresh = -1;
		if (_personalityAttributes != null)
		{
			List<int> traitThresholds = new List<int>();
			using (List<Dictionary<string, string>>.Enumerator enumerator = _personalityAttributes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Dictionary<string, string> trait = enumerator.Current;
					int threshold = 0;
					string thresholdStr = null;
					trait.TryGetValue("nickThresh", out thresholdStr);
					if (thresholdStr != null)
					{
						int.TryParse(thresholdStr, out threshold);
					}
					if (threshold > 0)
					{
						traitThresholds.Add(threshold);
					}
				}
			}
			if (traitThresholds.Count > 0)
			{
				int thresholdsTabulated = traitThresholds.Count;
				float totalThreshold = 0f;
				foreach (int threshold in traitThresholds)
				{
					totalThreshold += (float)threshold;
				}
				generatedNickThresh = Mathf.RoundToInt(totalThreshold / (float)thresholdsTabulated);
			}
		}
		return generatedNickThresh;
	}

	/// <summary>
	/// Builds the ordered list of skills and masteries a class offers, each at placeholder level 0
	/// for learnSkillsAtLevels to fill in. Early entries come first in shuffled order, then late
	/// entries in shuffled order. Any-time entries are inserted at random positions, and the
	/// initial entries go at the front in their listed order. Finally every slash-choice is
	/// resolved to one option.
	/// </summary>
	public List<SkillProgression> generateSkillProgression(List<string> raceAndGender, CharClass charClassInfo, Dictionary<string, int> _stats, List<string> skillsAlreadyLearned = null, List<string> masteriesAlreadyLearned = null, List<string> counterAttacksAlreadyLearned = null)
	{
		List<SkillProgression> totalSkillProgression = new List<SkillProgression>();
		List<string> earlySkillProg = Util.cloneStringList(charClassInfo.skillProgressionEarly);
		List<string> lateSkillProg = Util.cloneStringList(charClassInfo.skillProgressionLate);
		List<string> anySkillProg = Util.cloneStringList(charClassInfo.skillProgressionAny);
		List<string> initialSkillProg = Util.cloneStringList(charClassInfo.skillProgressionInitial);
		List<string> ecSkillProg = Util.shuffleStrings(earlySkillProg);
		List<string> lcSkillProg = Util.shuffleStrings(lateSkillProg);
		// An entry with no ':' is used as is. ForSpecies:Race:Skill adds Skill only when the
		// character's race equals Race. Any other entry containing ':' is dropped.
		foreach (string progItem in ecSkillProg)
		{
			List<string> currProgItem = Util.splitString(progItem, ':');
			if (currProgItem.Count < 2)
			{
				totalSkillProgression.Add(new SkillProgression(0, progItem));
			}
			else if (currProgItem[0] == "ForSpecies" && currProgItem.Count > 2 && raceAndGender[0] == currProgItem[1])
			{
				totalSkillProgression.Add(new SkillProgression(0, currProgItem[2].ToString()));
			}
		}
		foreach (string progItem in lcSkillProg)
		{
			List<string> currProgItem = Util.splitString(progItem, ':');
			if (currProgItem.Count < 2)
			{
				totalSkillProgression.Add(new SkillProgression(0, progItem));
			}
			else if (currProgItem[0] == "ForSpecies" && currProgItem.Count > 2 && raceAndGender[0] == currProgItem[1])
			{
				totalSkillProgression.Add(new SkillProgression(0, currProgItem[2].ToString()));
			}
		}
		foreach (string progItem2 in anySkillProg)
		{
			List<string> currProgItem = Util.splitString(progItem2, ':');
			if (currProgItem.Count < 2)
			{
				// Any-time entries get positions drawn by pickRandomPos from 2 up to the current
				// count. That keeps them out of the first two slots, which the early entries fill.
				int insertPoint = Util.pickRandomPos(2, totalSkillProgression.Count);
				totalSkillProgression.Insert(insertPoint, new SkillProgression(0, progItem2));
			}
			else if (currProgItem[0] == "ForSpecies" && currProgItem.Count > 2 && raceAndGender[0] == currProgItem[1])
			{
				int insertPoint = Util.pickRandomPos(2, totalSkillProgression.Count);
				totalSkillProgression.Insert(insertPoint, new SkillProgression(0, currProgItem[2].ToString()));
			}
		}
		// Walking the initial entries backwards while inserting each at index 0 keeps their listed
		// order: A, B, C end up as A, B, C at the front.
		for (int i = initialSkillProg.Count - 1; i >= 0; i--)
		{
			totalSkillProgression.Insert(0, new SkillProgression(0, initialSkillProg[i]));
		}
		// Choices such as Sword/Axe are resolved last, after every entry has its place.
		for (int i = 0; i < totalSkillProgression.Count; i++)
		{
			if (totalSkillProgression[i].skillOrMasteryName.Contains("/"))
			{
				bool alreadyLearned = false;
				string alreadyLearnedSkill = "";
				// Known skills are checked only when skillsAlreadyLearned is given. Each option is
				// then tested against the learned skills, masteries and counterattacks in that
				// order, and the first match wins.
				if (skillsAlreadyLearned != null)
				{
					List<string> skillsOptions = Util.splitString(totalSkillProgression[i].skillOrMasteryName, '/');
					for (int j = 0; j < skillsOptions.Count; j++)
					{
						// Mastery and Counterattack suffixes are stripped before comparing, so an
						// option Sword Mastery matches Sword in the masteries list.
						string strippedName = skillsOptions[j].Replace(" Mastery", "").Replace(" Counterattack", "");
						if (Util.isStringInList(skillsAlreadyLearned, strippedName))
						{
							alreadyLearned = true;
							alreadyLearnedSkill = skillsOptions[j].ToString();
							break;
						}
						if (Util.isStringInList(masteriesAlreadyLearned, strippedName))
						{
							alreadyLearned = true;
							alreadyLearnedSkill = skillsOptions[j].ToString();
							break;
						}
						if (Util.isStringInList(counterAttacksAlreadyLearned, strippedName))
						{
							alreadyLearned = true;
							alreadyLearnedSkill = skillsOptions[j].ToString();
							break;
						}
					}
				}
				// With no option already learned, one is picked at random; otherwise the known
				// option keeps the unit on its existing line.
				if (!alreadyLearned)
				{
					totalSkillProgression[i].skillOrMasteryName = Util.pickFromString(totalSkillProgression[i].skillOrMasteryName, '/');
				}
				else
				{
					totalSkillProgression[i].skillOrMasteryName = alreadyLearnedSkill;
				}
			}
		}
		return totalSkillProgression;
	}

	/// <summary>
	/// Inserts skills granted by the life skill and by each physical and personality trait. Each
	/// gainSkill goes in at index 1, so later grants sit ahead of earlier ones, all right after the
	/// first entry. Each addToSkillProgression is a name and a tier separated by a comma, so the
	/// comma is required. Tier 1 goes in the first half of the list, no earlier than the
	/// starting-skill count, and tier 2 in the second half; any other tier is ignored.
	/// </summary>
	public List<SkillProgression> adjustSkillProgression(List<SkillProgression> skillProgression, List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes, Dictionary<string, string> _lifeSkill, int startingSkillsNum)
	{
		Logger.Log("adjusting base skill progression " + Util.concatenateSkillProgression(skillProgression, ", ", true, 0));
		List<string> newLvl2Skills = new List<string>();
		List<string> newLvl3Skills = new List<string>();
		List<string> newAnySkills = new List<string>();
		string gainSkill = null;
		string addToSkillProgression = null;
		if (_lifeSkill != null)
		{
			_lifeSkill.TryGetValue("gainSkill", out gainSkill);
			_lifeSkill.TryGetValue("addToSkillProgression", out addToSkillProgression);
			if (gainSkill != null)
			{
				skillProgression.Insert(1, new SkillProgression(0, gainSkill));
			}
		}
		// The life skill's addToSkillProgression is read even when the life skill has no
		// gainSkill.
		if (addToSkillProgression != null)
		{
			string[] newSkillData = addToSkillProgression.Split(new char[]
			{
				','
			});
			if (newSkillData[1] == "1")
			{
				newLvl2Skills.Add(newSkillData[0]);
			}
			else if (newSkillData[1] == "2")
			{
				newLvl3Skills.Add(newSkillData[0]);
			}
		}
		if (_physicalAttributes != null)
		{
			// Each trait is read fresh; gainSkill and addToSkillProgression are reset first so a
			// trait without them does not reuse the previous trait's values.
			foreach (Dictionary<string, string> attribute in _physicalAttributes)
			{
				gainSkill = null;
				attribute.TryGetValue("gainSkill", out gainSkill);
				addToSkillProgression = null;
				attribute.TryGetValue("addToSkillProgression", out addToSkillProgression);
				if (gainSkill != null)
				{
					skillProgression.Insert(1, new SkillProgression(0, gainSkill));
				}
				if (addToSkillProgression != null)
				{
					string[] newSkillData = addToSkillProgression.Split(new char[]
					{
						','
					});
					if (newSkillData[1] == "1")
					{
						newLvl2Skills.Add(newSkillData[0]);
					}
					else if (newSkillData[1] == "2")
					{
						newLvl3Skills.Add(newSkillData[0]);
					}
				}
			}
		}
		if (_personalityAttributes != null)
		{
			foreach (Dictionary<string, string> attribute2 in _personalityAttributes)
			{
				gainSkill = null;
				attribute2.TryGetValue("gainSkill", out gainSkill);
				addToSkillProgression = null;
				attribute2.TryGetValue("addToSkillProgression", out addToSkillProgression);
				if (gainSkill != null)
				{
					skillProgression.Insert(1, new SkillProgression(0, gainSkill));
				}
				if (addToSkillProgression != null)
				{
					string[] newSkillData = addToSkillProgression.Split(new char[]
					{
						','
					});
					if (newSkillData[1] == "1")
					{
						newLvl2Skills.Add(newSkillData[0]);
					}
					else if (newSkillData[1] == "2")
					{
						newLvl3Skills.Add(newSkillData[0]);
					}
				}
			}
		}
		// Integer division happens before rounding, so 9 entries give halfway 4. halfway is fixed
		// before any tier insert, so the tier-1 range does not grow as entries are added.
		int halfway = Mathf.RoundToInt((float)(skillProgression.Count / 2));
		// The earliest tier-1 position is the starting-skill count, capped at halfway. For
		// example, 3 starting skills and halfway 4 give positions from 3.
		int minPosToPick = startingSkillsNum;
		if (minPosToPick > halfway)
		{
			minPosToPick = halfway;
		}
		using (List<string>.Enumerator enumerator4 = newLvl2Skills.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				string skill2 = enumerator4.Current;
				int insertPosition = Util.pickRandomPos(minPosToPick, halfway);
				skillProgression.Insert(insertPosition, new SkillProgression(0, skill2));
			}
		}
		// The tier-2 upper bound is the current count, which grows with each insert.
		using (List<string>.Enumerator enumerator4 = newLvl3Skills.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				string skill3 = enumerator4.Current;
				int insertPosition2 = Util.pickRandomPos(halfway, skillProgression.Count);
				skillProgression.Insert(insertPosition2, new SkillProgression(0, skill3));
			}
		}
		using (List<string>.Enumerator enumerator4 = newAnySkills.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				string skill = enumerator4.Current;
				int insertPosition3 = Util.pickRandomPos(2, skillProgression.Count);
				skillProgression.Insert(insertPosition3, new SkillProgression(0, skill));
			}
		}
		return skillProgression;
	}

	/// <summary>
	/// Counts every skill granted through gainSkill across the life skill and the traits, counting
	/// each '/'-separated name. For example, Dodge/Parry counts 2 and Dodge counts 1. generateChar
	/// and generateRecruit add this to Starting Skills before assigning learn levels.
	/// </summary>
	private int boostNumOfStartingSkills(List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes, Dictionary<string, string> _lifeSkill)
	{
		int numOfStartingSkillsBoost = 0;
		if (_lifeSkill != null)
		{
			string gainSkill = null;
			_lifeSkill.TryGetValue("gainSkill", out gainSkill);
			if (gainSkill != null)
			{
				Logger.Log("   detected lifeskill starting skill(s), " + gainSkill);
				List<string> gainedSkillsList = Util.splitString(gainSkill, '/');
				numOfStartingSkillsBoost += gainedSkillsList.Count;
			}
		}
		if (_physicalAttributes != null)
		{
			foreach (Dictionary<string, string> physicalAttribute in _physicalAttributes)
			{
				string gainSkill2 = null;
				physicalAttribute.TryGetValue("gainSkill", out gainSkill2);
				if (gainSkill2 != null)
				{
					Logger.Log("   detected physical attribute starting skill(s), " + gainSkill2);
					List<string> gainedSkillsList2 = Util.splitString(gainSkill2, '/');
					numOfStartingSkillsBoost += gainedSkillsList2.Count;
				}
			}
		}
		if (_personalityAttributes != null)
		{
			foreach (Dictionary<string, string> personalityAttribute in _personalityAttributes)
			{
				string gainSkill3 = null;
				personalityAttribute.TryGetValue("gainSkill", out gainSkill3);
				if (gainSkill3 != null)
				{
					Logger.Log("   detected personality starting skill(s), " + gainSkill3);
					List<string> gainedSkillsList3 = Util.splitString(gainSkill3, '/');
					numOfStartingSkillsBoost += gainedSkillsList3.Count;
				}
			}
		}
		Logger.Log("   numOfStartingSkillsBoost = " + numOfStartingSkillsBoost.ToString());
		return numOfStartingSkillsBoost;
	}

	/// <summary>
	/// Rolls a throwaway life skill, personality, physical traits and likes for the race only to
	/// produce a camp-activity list, and none of them are stored. pickLifeSkill still resolves '/'
	/// choices in the shared life-skill entry it returns, and that change persists.
	/// </summary>
	public List<string> pickRandomCampActivities(List<string> raceAndGender)
	{
		Dictionary<string, string> lifeSkill = this.pickLifeSkill(raceAndGender);
		List<Dictionary<string, string>> personality = this.pickPersonalityAttributes(raceAndGender);
		List<Dictionary<string, string>> physical = this.pickPhysicalAttributes(raceAndGender, lifeSkill);
		List<Dictionary<string, string>> hobbies = this.pickThingsLiked(raceAndGender);
		return this.generateCampActivities(raceAndGender, physical, personality, lifeSkill, hobbies);
	}

	/// <summary>
	/// Starts from a base list per race and appends each '/'-separated campActivity value from the
	/// life skill, physical traits, personality traits and likes. Duplicates are kept, so Talk
	/// listed twice appears twice. All four sources are read without null checks. Golems and
	/// Spirits still get an empty life-skill dictionary and empty likes rather than null.
	/// </summary>
	private List<string> generateCampActivities(List<string> raceAndGender, List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes, Dictionary<string, string> _lifeSkill, List<Dictionary<string, string>> _likeData)
	{
		List<string> campActivities = new List<string>();
		if (raceAndGender[0] == "Golem")
		{
			campActivities.Add("Rest");
		}
		else if (raceAndGender[0] == "Spirit")
		{
			campActivities.Add("Rest");
			campActivities.Add("Mumble");
			campActivities.Add("Mumble");
			campActivities.Add("Talk");
		}
		else
		{
			campActivities.Add("Rest");
			campActivities.Add("Clean");
			campActivities.Add("Practice");
			campActivities.Add("Talk");
			campActivities.Add("Talk");
		}
		// The life skill is read first, so its activities follow the base list and come before
		// trait and like activities.
		string campActivityAdd = null;
		_lifeSkill.TryGetValue("campActivity", out campActivityAdd);
		if (campActivityAdd != null)
		{
			foreach (string newActivity in Util.splitString(campActivityAdd, '/'))
			{
				campActivities.Add(newActivity);
			}
		}
		foreach (Dictionary<string, string> attribute in _physicalAttributes)
		{
			campActivityAdd = null;
			attribute.TryGetValue("campActivity", out campActivityAdd);
			if (campActivityAdd != null)
			{
				foreach (string newActivity2 in Util.splitString(campActivityAdd, '/'))
				{
					campActivities.Add(newActivity2);
				}
			}
		}
		foreach (Dictionary<string, string> attrib in _personalityAttributes)
		{
			campActivityAdd = null;
			attrib.TryGetValue("campActivity", out campActivityAdd);
			if (campActivityAdd != null)
			{
				foreach (string newActivity3 in Util.splitString(campActivityAdd, '/'))
				{
					campActivities.Add(newActivity3);
				}
			}
		}
		foreach (Dictionary<string, string> attribu in _likeData)
		{
			campActivityAdd = null;
			attribu.TryGetValue("campActivity", out campActivityAdd);
			if (campActivityAdd != null)
			{
				foreach (string newActivity4 in Util.splitString(campActivityAdd, '/'))
				{
					campActivities.Add(newActivity4);
				}
			}
		}
		return campActivities;
	}

	/// <summary>
	/// Golems and Spirits start immune to Poisoned. Each '/'-separated statFXImmunity value from
	/// the life skill, physical traits and personality traits is appended after that. Likes are not
	/// consulted. Duplicates are kept, and the life skill and both trait lists must be non-null.
	/// </summary>
	private List<string> generateStatFXImmunities(List<string> raceAndGender, List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes, Dictionary<string, string> _lifeSkill)
	{
		List<string> statFXImmunities = new List<string>();
		if (raceAndGender[0] == "Golem")
		{
			statFXImmunities.Add("Poisoned");
		}
		else if (raceAndGender[0] == "Spirit")
		{
			statFXImmunities.Add("Poisoned");
		}
		string statFXImmunityAdd = null;
		_lifeSkill.TryGetValue("statFXImmunity", out statFXImmunityAdd);
		if (statFXImmunityAdd != null)
		{
			foreach (string newActivity in Util.splitString(statFXImmunityAdd, '/'))
			{
				statFXImmunities.Add(newActivity);
			}
		}
		foreach (Dictionary<string, string> attribute in _physicalAttributes)
		{
			statFXImmunityAdd = null;
			attribute.TryGetValue("statFXImmunity", out statFXImmunityAdd);
			if (statFXImmunityAdd != null)
			{
				foreach (string newActivity2 in Util.splitString(statFXImmunityAdd, '/'))
				{
					statFXImmunities.Add(newActivity2);
				}
			}
		}
		foreach (Dictionary<string, string> attrib in _personalityAttributes)
		{
			statFXImmunityAdd = null;
			attrib.TryGetValue("statFXImmunity", out statFXImmunityAdd);
			if (statFXImmunityAdd != null)
			{
				foreach (string newActivity3 in Util.splitString(statFXImmunityAdd, '/'))
				{
					statFXImmunities.Add(newActivity3);
				}
			}
		}
		return statFXImmunities;
	}

	/// <summary>
	/// Builds one UnitTag for each '/'-separated name in the tags values of the life skill,
	/// physical traits and personality traits, with -1 for both numeric arguments. All three
	/// sources must be non-null.
	/// </summary>
	private List<UnitTag> generateTags(List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes, Dictionary<string, string> _lifeSkill)
	{
		List<UnitTag> newTags = new List<UnitTag>();
		string tagAdd = null;
		_lifeSkill.TryGetValue("tags", out tagAdd);
		if (tagAdd != null)
		{
			foreach (string newTagName in Util.splitString(tagAdd, '/'))
			{
				newTags.Add(new UnitTag(newTagName, -1, -1));
			}
		}
		foreach (Dictionary<string, string> attribute in _physicalAttributes)
		{
			tagAdd = null;
			attribute.TryGetValue("tags", out tagAdd);
			if (tagAdd != null)
			{
				foreach (string newTagName2 in Util.splitString(tagAdd, '/'))
				{
					newTags.Add(new UnitTag(newTagName2, -1, -1));
				}
			}
		}
		foreach (Dictionary<string, string> attrib in _personalityAttributes)
		{
			tagAdd = null;
			attrib.TryGetValue("tags", out tagAdd);
			if (tagAdd != null)
			{
				foreach (string newTagName3 in Util.splitString(tagAdd, '/'))
				{
					newTags.Add(new UnitTag(newTagName3, -1, -1));
				}
			}
		}
		return newTags;
	}

	/// <summary>
	/// Builds the level-1 stats in this order. It starts from Util's default stats, sets
	/// Materialism to 100 plus the variance roll, and copies each positive growth as that stat's
	/// starting value. Universal, class and species base modifiers follow, each a stat name and a
	/// comma-separated chain of operations. Finally Max Steps copies Speed and Starting Skills is
	/// added from the class.
	/// </summary>
	public Dictionary<string, int> generateStats(List<string> raceAndGender, CharClass charClassInfo, Dictionary<string, int> statGrowths, int materialismVariance)
	{
		Logger.Log("running generateStats() in CharGen!");
		Dictionary<string, int> startingStats = Util.getDefaultUnitStats();
		if (!startingStats.ContainsKey("Materialism"))
		{
			startingStats.Add("Materialism", 100);
		}
		// With materialismVariance 10, the bounds passed are -10 and 11, added to 100. A variance
		// of 0 passes 0 and 1.
		startingStats["Materialism"] = 100 + Util.pickRandomPos(-1 * materialismVariance, materialismVariance + 1);
		Logger.Log(string.Concat(new string[]
		{
			"   generated base Materialism of ",
			startingStats["Materialism"].ToString(),
			" with materialismVariance of ",
			materialismVariance.ToString()
		}));
		using (Dictionary<string, int>.Enumerator enumerator = statGrowths.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, int> statGrowth = enumerator.Current;
				if (!startingStats.ContainsKey(statGrowth.Key))
				{
					startingStats.Add(statGrowth.Key, 0);
				}
				// A growth of 3 makes that stat start at 3, overwriting the default. A growth of 0
				// or less keeps the default, or 0 for a stat the defaults lacked.
				if (statGrowth.Value > 0)
				{
					startingStats[statGrowth.Key] = statGrowth.Value;
				}
			}
		}
		// The universal class values are fetched here too, because this public method can run
		// before Start.
		if (this.universalClassValues == null)
		{
			this.universalClassValues = Util.getCharClass("UNIVERSAL VALUES");
		}
		if (this.universalClassValues.baseStatModifiers != null)
		{
			for (int i = 0; i < this.universalClassValues.baseStatModifiers.Count; i++)
			{
				string currStat = this.universalClassValues.baseStatModifiers[i][0];
				if (!startingStats.ContainsKey(currStat))
				{
					startingStats.Add(currStat, 0);
				}
				// Each comma-separated operation is applied by Util.operate to the result of the
				// previous one, in listed order. A stat named only here is added at 0 first.
				List<string> opApply = Util.splitString(this.universalClassValues.baseStatModifiers[i][1], ',');
				for (int j = 0; j < opApply.Count; j++)
				{
					startingStats[currStat] = Util.operate(opApply[j], startingStats[currStat]);
				}
			}
		}
		else
		{
			Logger.Log("  ERROR: universal base stat modifiers are null!");
		}
		// Class modifiers apply after the universal ones, so they work on already adjusted values.
		if (charClassInfo.baseStatModifiers != null)
		{
			for (int k = 0; k < charClassInfo.baseStatModifiers.Count; k++)
			{
				string currStat2 = charClassInfo.baseStatModifiers[k][0];
				if (!startingStats.ContainsKey(currStat2))
				{
					startingStats.Add(currStat2, 0);
				}
				List<string> opApply2 = Util.splitString(charClassInfo.baseStatModifiers[k][1], ',');
				for (int l = 0; l < opApply2.Count; l++)
				{
					int startingVal = startingStats[currStat2];
					Logger.Log(string.Concat(new string[]
					{
						"     class-specific base stat modification for ",
						currStat2,
						" to startingVal of ",
						startingVal.ToString(),
						": ",
						opApply2[l]
					}));
					startingStats[currStat2] = Util.operate(opApply2[l], startingVal);
					Logger.Log("        ...new " + currStat2 + " value: " + startingStats[currStat2].ToString());
				}
				Logger.Log(string.Concat(new string[]
				{
					" all class-specific modifications to ",
					currStat2,
					" applied; now ",
					startingStats[currStat2].ToString()
				}));
			}
		}
		else
		{
			Logger.Log(" ERROR: class-specific base stat modifiers are null!");
		}
		Species speciesInfo = Util.getSpecies(raceAndGender[0]);
		// Species modifiers are skipped when the lookup returns the NOT FOUND placeholder, or when
		// the species has none.
		if (speciesInfo.name != "NOT FOUND" && speciesInfo.baseStatModifiers != null)
		{
			for (int m = 0; m < speciesInfo.baseStatModifiers.Count; m++)
			{
				string currStat3 = speciesInfo.baseStatModifiers[m][0];
				if (!startingStats.ContainsKey(currStat3))
				{
					startingStats.Add(currStat3, 0);
				}
				List<string> opApply3 = Util.splitString(speciesInfo.baseStatModifiers[m][1], ',');
				for (int n = 0; n < opApply3.Count; n++)
				{
					int startingVal2 = startingStats[currStat3];
					Logger.Log(string.Concat(new string[]
					{
						"     species-specific base stat modification for ",
						currStat3,
						" to startingVal ",
						startingVal2.ToString(),
						": ",
						opApply3[n]
					}));
					startingStats[currStat3] = Util.operate(opApply3[n], startingVal2);
					Logger.Log("        ...new " + currStat3 + " value: " + startingStats[currStat3].ToString());
				}
				Logger.Log(string.Concat(new string[]
				{
					" all species-specific modifications to ",
					currStat3,
					" applied; now ",
					startingStats[currStat3].ToString()
				}));
			}
		}
		// Speed must exist by now, from the defaults or a modifier, or the indexer throws.
		// Starting Skills uses Add, so it must not already be among the defaults or added by a
		// modifier.
		startingStats["Max Steps"] = startingStats["Speed"];
		startingStats.Add("Starting Skills", charClassInfo.startingSkillNum);
		return startingStats;
	}

	/// <summary>
	/// Applies each trait's baseStatFX, a stat name and one operation separated by a comma, to a
	/// stat that already exists. A missing stat is logged and skipped. Physical traits apply before
	/// personality traits, each working on the already adjusted value. The logs read the trait's
	/// name key with the indexer, so a trait carrying baseStatFX must also carry a name.
	/// </summary>
	private Dictionary<string, int> adjustStats(Dictionary<string, int> startingStats, List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes)
	{
		if (_physicalAttributes != null)
		{
			foreach (Dictionary<string, string> attribute in _physicalAttributes)
			{
				string baseStatFX = null;
				attribute.TryGetValue("baseStatFX", out baseStatFX);
				if (baseStatFX != null)
				{
					string[] baseStatData = baseStatFX.Split(new char[]
					{
						','
					});
					string statName = baseStatData[0];
					int statVal = 0;
					if (startingStats.TryGetValue(statName, out statVal))
					{
						Logger.Log(string.Concat(new string[]
						{
							"   discovered baseStatFX attribute in ",
							attribute["name"],
							"; adjusting ",
							statName,
							" from ",
							statVal.ToString(),
							" using operation ",
							baseStatData[1],
							"..."
						}));
						startingStats[statName] = Util.operate(baseStatData[1], statVal);
						startingStats.TryGetValue(statName, out statVal);
						Logger.Log("       " + statName + " is now " + statVal.ToString() + "!");
					}
					else
					{
						Logger.Log("   discovered baseStatFX attribute in " + attribute["name"] + ", but could not find " + statName + " stat to adjust. Skipping!");
					}
				}
			}
		}
		if (_personalityAttributes != null)
		{
			foreach (Dictionary<string, string> attribute2 in _personalityAttributes)
			{
				string baseStatFX2 = null;
				attribute2.TryGetValue("baseStatFX", out baseStatFX2);
				if (baseStatFX2 != null)
				{
					string[] baseStatData2 = baseStatFX2.Split(new char[]
					{
						','
					});
					string statName2 = baseStatData2[0];
					int statVal2 = 0;
					if (startingStats.TryGetValue(statName2, out statVal2))
					{
						Logger.Log(string.Concat(new string[]
						{
							"   discovered baseStatFX attribute in ",
							attribute2["name"],
							"; adjusting ",
							statName2,
							" from ",
							statVal2.ToString(),
							" using operation",
							baseStatData2[1],
							"..."
						}));
						startingStats[statName2] = Util.operate(baseStatData2[1], statVal2);
						startingStats.TryGetValue(statName2, out statVal2);
						Logger.Log("       " + statName2 + " is now " + statVal2.ToString() + "!");
					}
					else
					{
						Logger.Log("   discovered baseStatFX attribute in " + attribute2["name"] + ", but could not find " + statName2 + " stat to adjust. Skipping!");
					}
				}
			}
		}
		return startingStats;
	}

	/// <summary>
	/// Generic units get a prebuilt portrait looked up by a prefix. Others get race-specific random
	/// parts: palettes, head, hair, horns or plume, eyes, nose or hands, mouth and accessories,
	/// with ranges fixed per race and sometimes per gender. Both paths finish by attaching position
	/// data for the class. A race not listed below keeps the PortraitValues defaults for its parts.
	/// </summary>
	public PortraitValues generatePortrait(List<string> charName, CharClass charClassInfo, List<string> raceAndGender, bool isGeneric)
	{
		PortraitValues newPortrait = new PortraitValues();
		if (isGeneric)
		{
			// The prefix is Generic/ plus the class name, or Shadowling for Shadowlings, plus _F
			// or _M by gender. Golems get no gender suffix. For example, a female Shadowling gives
			// Generic/Shadowling_F.
			string portraitElementPrefix = "Generic/";
			if (raceAndGender[0] == "Golem")
			{
				portraitElementPrefix += charClassInfo.name;
			}
			else
			{
				if (raceAndGender[0] == "Shadowling")
				{
					portraitElementPrefix += "Shadowling";
				}
				else
				{
					portraitElementPrefix += charClassInfo.name;
				}
				if (raceAndGender[1] == "Female")
				{
					portraitElementPrefix += "_F";
				}
				else if (raceAndGender[1] == "Male")
				{
					portraitElementPrefix += "_M";
				}
			}
			// The generic portrait is marked unique, and it takes the unit's gender and the
			// class's portrait body.
			newPortrait = Util.createPortraitValuesFor(portraitElementPrefix);
			newPortrait.isUniquePortrait = true;
			newPortrait.gender = raceAndGender[1];
			newPortrait.charClass = charClassInfo.portraitBody;
		}
		else
		{
			// The portrait name joins the character name with the class name through
			// Util.joinName.
			newPortrait.pName = Util.joinName(charName, charClassInfo.name);
			newPortrait.race = raceAndGender[0];
			newPortrait.gender = raceAndGender[1];
			newPortrait.charClass = charClassInfo.portraitBody;
			Logger.Log(string.Concat(new string[]
			{
				"generating portrait in CharGen for ",
				newPortrait.pName,
				", ",
				newPortrait.race,
				" ",
				newPortrait.charClass
			}));
			if (newPortrait.race == "Human")
			{
				// Each palette is a random index whose range is set by the bounds passed to
				// getRandomInt.
				newPortrait.skinPalette = Util.getRandomInt(0, 6);
				newPortrait.eyePalette = Util.getRandomInt(0, 5);
				// Hair palettes are weighted by skin palette. Skin palettes above 3 draw from a
				// list where 2 fills 10 of 12 slots and 1 and 7 one each. Lower skin palettes draw
				// from 0 to 6, twice each, with 7 once.
				if (newPortrait.skinPalette > 3)
				{
					List<int> skinColors = new List<int>
					{
						1,
						2,
						2,
						2,
						2,
						2,
						2,
						2,
						2,
						2,
						2,
						7
					};
					int colorPick = Util.getRandomInt(0, skinColors.Count);
					newPortrait.hairPalette = skinColors[colorPick];
				}
				else
				{
					List<int> skinColors2 = new List<int>
					{
						0,
						0,
						1,
						1,
						2,
						2,
						3,
						3,
						4,
						4,
						5,
						5,
						6,
						6,
						7
					};
					int colorPick2 = Util.getRandomInt(0, skinColors2.Count);
					newPortrait.hairPalette = skinColors2[colorPick2];
				}
				// Head, hair, nose and mouth indexes are drawn separately. Males and females use
				// different hair and mouth ranges.
				newPortrait.head.elementID = "head" + Util.getRandomInt(1, 10).ToString();
				if (newPortrait.gender == "Male")
				{
					newPortrait.hairHornsSpikes.elementID = Util.getRandomInt(1, 14).ToString() ?? "";
				}
				else
				{
					newPortrait.hairHornsSpikes.elementID = Util.getRandomInt(1, 19).ToString() ?? "";
				}
				// One eye index serves both sides, so the pair matches, for example eye4L and
				// eye4R.
				int eyeIndex = Util.getRandomInt(1, 7);
				newPortrait.eyeL.elementID = "eye" + eyeIndex.ToString() + "L";
				newPortrait.eyeR.elementID = "eye" + eyeIndex.ToString() + "R";
				newPortrait.nose.elementID = "nose" + Util.getRandomInt(1, 11).ToString();
				if (newPortrait.gender == "Male")
				{
					newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 13).ToString();
				}
				else
				{
					newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 9).ToString();
				}
				// The accessory chances here are 35 for a first accessory and 15 for a second,
				// both against the same roll.
				newPortrait.accessories = this.addAccesories(35, 15, newPortrait, charClassInfo.name);
				Logger.Log(string.Concat(new string[]
				{
					"   IDs chosen: ",
					newPortrait.head.elementID,
					",",
					newPortrait.hairHornsSpikes.elementID,
					",",
					newPortrait.eyeL.elementID,
					",",
					newPortrait.eyeR.elementID,
					",",
					newPortrait.nose.elementID,
					",",
					newPortrait.mouthSnout.elementID
				}));
			}
			else if (newPortrait.race == "Spirit")
			{
				// Spirits use fixed palettes of 0 and otherwise the human-like part set.
				newPortrait.skinPalette = 0;
				newPortrait.hairPalette = 0;
				newPortrait.eyePalette = 0;
				newPortrait.head.elementID = "head" + Util.getRandomInt(1, 10).ToString();
				newPortrait.hairHornsSpikes.elementID = Util.getRandomInt(1, 7).ToString() ?? "";
				int eyeIndex2 = Util.getRandomInt(1, 7);
				newPortrait.eyeL.elementID = "eye" + eyeIndex2.ToString() + "L";
				newPortrait.eyeR.elementID = "eye" + eyeIndex2.ToString() + "R";
				newPortrait.nose.elementID = "nose" + Util.getRandomInt(1, 8).ToString();
				newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 9).ToString();
				// Male Spirits draw the mouth again from the wider male range, replacing the first
				// draw.
				if (newPortrait.gender == "Male")
				{
					newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 13).ToString();
				}
				newPortrait.accessories = this.addAccesories(35, 15, newPortrait, charClassInfo.name);
				Logger.Log(string.Concat(new string[]
				{
					"   IDs chosen: ",
					newPortrait.head.elementID,
					",",
					newPortrait.hairHornsSpikes.elementID,
					",",
					newPortrait.eyeL.elementID,
					",",
					newPortrait.eyeR.elementID,
					",",
					newPortrait.nose.elementID,
					",",
					newPortrait.mouthSnout.elementID
				}));
			}
			else if (newPortrait.race == "Lissit")
			{
				// Lissits get random palettes and a single eye part, set on eyeR; nose and left
				// eye are not set.
				newPortrait.skinPalette = Util.getRandomInt(0, 4);
				newPortrait.hairPalette = Util.getRandomInt(0, 7);
				newPortrait.eyePalette = Util.getRandomInt(0, 6);
				newPortrait.head.elementID = "head" + Util.getRandomInt(1, 13).ToString();
				newPortrait.hairHornsSpikes.elementID = Util.getRandomInt(1, 13).ToString() ?? "";
				newPortrait.eyeR.elementID = "eye" + Util.getRandomInt(1, 13).ToString();
				newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 9).ToString();
				newPortrait.accessories = this.addAccesories(25, 8, newPortrait, charClassInfo.name);
				Logger.Log(string.Concat(new string[]
				{
					"   IDs chosen: ",
					newPortrait.head.elementID,
					",",
					newPortrait.hairHornsSpikes.elementID,
					",",
					newPortrait.eyeR.elementID,
					",",
					newPortrait.mouthSnout.elementID
				}));
			}
			else if (newPortrait.race == "Spriggat")
			{
				// Palettes follow the class's sprite set keyword. Frost is checked before Dark and
				// Golden, so a set containing two keywords takes the first match, and a set with
				// none gets all zeros.
				if (charClassInfo.spriteSet.Contains("Frost"))
				{
					newPortrait.skinPalette = 1;
					newPortrait.hairPalette = 1;
					newPortrait.eyePalette = 1;
				}
				else if (charClassInfo.spriteSet.Contains("Dark"))
				{
					newPortrait.skinPalette = 2;
					newPortrait.hairPalette = 2;
					newPortrait.eyePalette = 0;
				}
				else if (charClassInfo.spriteSet.Contains("Golden"))
				{
					newPortrait.skinPalette = 3;
					newPortrait.hairPalette = 3;
					newPortrait.eyePalette = 1;
				}
				else
				{
					newPortrait.skinPalette = 0;
					newPortrait.hairPalette = 0;
					newPortrait.eyePalette = 0;
				}
				// Spriggats always use body1, overriding the class's portrait body.
				newPortrait.charClass = "body1";
				newPortrait.head.elementID = "head" + Util.getRandomInt(1, 10).ToString();
				// One horn index serves both sides, for example horn7L and horn7R. determineGenes
				// reads the number from the left horn.
				int hornIndex = Util.getRandomInt(1, 16);
				newPortrait.hairHornsSpikes.elementID = "horn" + hornIndex.ToString() + "L";
				newPortrait.hairHornsSpikes2.elementID = "horn" + hornIndex.ToString() + "R";
				int eyeIndex3 = Util.getRandomInt(1, 8);
				newPortrait.eyeL.elementID = "eye" + eyeIndex3.ToString() + "L";
				newPortrait.eyeR.elementID = "eye" + eyeIndex3.ToString() + "R";
				newPortrait.nose.elementID = "nose1";
				newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 8).ToString();
				newPortrait.accessories = this.addAccesories(30, 12, newPortrait, charClassInfo.name);
				Logger.Log(string.Concat(new string[]
				{
					"   IDs chosen: head: ",
					newPortrait.head.elementID,
					"; mouth: ",
					newPortrait.mouthSnout.elementID,
					"; horns: ",
					newPortrait.hairHornsSpikes.elementID,
					"; eye type: ",
					eyeIndex3.ToString()
				}));
			}
			else if (newPortrait.race == "Shadowling")
			{
				// Shadowlings have a fixed head, while the nose part holds a hands image. The
				// second horn slot starts empty.
				newPortrait.head.elementID = "head1";
				newPortrait.hairHornsSpikes.elementID = "smokeplume" + Util.getRandomInt(1, 13).ToString();
				int eyeIndex4 = Util.getRandomInt(1, 13);
				newPortrait.eyeL.elementID = "eye" + eyeIndex4.ToString() + "L";
				newPortrait.eyeR.elementID = "eye" + eyeIndex4.ToString() + "R";
				newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 17).ToString();
				newPortrait.nose.elementID = "hands" + Util.getRandomInt(1, 17).ToString();
				newPortrait.hairHornsSpikes2.elementID = "";
				// Horns come only when the draw is below 16, for example 12 gives horns12.
				// newPortrait.charClass holds the class's portrait body at this point, so these
				// two names are compared with portrait body values.
				if (newPortrait.charClass != "Mentalist" && newPortrait.charClass != "Photokineticist")
				{
					int hornsIndex = Util.getRandomInt(1, 75);
					if (hornsIndex < 16)
					{
						newPortrait.hairHornsSpikes2.elementID = "horns" + hornsIndex.ToString();
					}
				}
				// Shadowlings use a first-accessory chance of 20 and never get a second.
				newPortrait.accessories = this.addAccesories(20, 0, newPortrait, charClassInfo.name);
				Logger.Log(string.Concat(new string[]
				{
					"   IDs chosen: ",
					newPortrait.hairHornsSpikes.elementID,
					"; eye type: ",
					eyeIndex4.ToString(),
					"; ",
					newPortrait.mouthSnout.elementID,
					"; ",
					newPortrait.nose.elementID
				}));
			}
			else if (newPortrait.race == "Golem")
			{
				// The golem material is set from the class or its base class name. Any other golem
				// class keeps the rolled gender, and then neither eye branch below applies.
				if (charClassInfo.name == "Stone Golem" || charClassInfo.baseClassName == "Stone Golem")
				{
					newPortrait.gender = "Stone";
				}
				else if (charClassInfo.name == "Bronze Golem" || charClassInfo.baseClassName == "Bronze Golem")
				{
					newPortrait.gender = "Bronze";
				}
				Logger.Log(string.Concat(new string[]
				{
					"   newPortrait.race = ",
					newPortrait.race,
					"; newPortrait.gender = ",
					newPortrait.gender
				}));
				// Golems use body1, and Stone golems also get a random mouth.
				newPortrait.charClass = "body1";
				newPortrait.head.elementID = "head" + Util.getRandomInt(1, 4).ToString();
				if (newPortrait.gender == "Stone")
				{
					newPortrait.mouthSnout.elementID = "mouth" + Util.getRandomInt(1, 4).ToString();
					newPortrait.eyeR.elementID = "eye" + Util.getRandomInt(1, 10).ToString();
				}
				else if (newPortrait.gender == "Bronze")
				{
					newPortrait.eyeR.elementID = "eye" + Util.getRandomInt(1, 5).ToString();
				}
				// Golems have an accessory chance of 80 and never get a second accessory.
				newPortrait.accessories = this.addAccesories(80, 0, newPortrait, charClassInfo.name);
				Logger.Log(string.Concat(new string[]
				{
					"   IDs chosen: ",
					newPortrait.head.elementID,
					",",
					newPortrait.eyeR.elementID,
					",",
					newPortrait.mouthSnout.elementID
				}));
			}
			Logger.Log(string.Concat(new string[]
			{
				"   palettes chosen: skin ",
				newPortrait.skinPalette.ToString(),
				", hair ",
				newPortrait.hairPalette.ToString(),
				", eyes ",
				newPortrait.eyePalette.ToString()
			}));
		}
		// Position data are attached after the parts are chosen, keyed by class name, on both the
		// generic and the random path.
		newPortrait = Util.assignPositionDataToPortrait(newPortrait, charClassInfo.name, false);
		if (newPortrait.race == "Shadowling")
		{
			Logger.Log(string.Concat(new string[]
			{
				"   plume",
				newPortrait.hairHornsSpikes.image,
				", nose ",
				newPortrait.nose.image,
				", eyeR ",
				newPortrait.eyeR.image,
				", mouthSnout ",
				newPortrait.mouthSnout.image
			}));
		}
		return newPortrait;
	}

	/// <summary>
	/// One roll from getRandomInt(1, 100) decides both accessories. With chances 35 and 15, a roll
	/// of 12 gives two, a roll of 20 gives one, and a roll above 35 gives none. The second
	/// accessory needs the same roll to be at or below access2Chance, so it only comes with a
	/// first. It is drawn after every accessory of the first one's type is removed, so the two
	/// differ in type.
	/// </summary>
	public List<PortraitElement> addAccesories(int access1Chance, int access2Chance, PortraitValues portrait, string charClass)
	{
		List<PortraitElement> accessories = new List<PortraitElement>();
		int chanceToGetAccessories = Util.getRandomInt(1, 100);
		if (chanceToGetAccessories <= access1Chance)
		{
			// Available accessories depend on race, gender, head part and class, so the head must
			// be set before this call.
			List<PortraitElement> availableAccessories = Util.getAccessories(portrait.race, portrait.gender, portrait.head.elementID, charClass);
			if (availableAccessories.Count > 0)
			{
				int accPicked = Util.pickRandomPos(0, availableAccessories.Count);
				accessories.Add(availableAccessories[accPicked]);
				if (chanceToGetAccessories <= access2Chance)
				{
					string whatToExclude = availableAccessories[accPicked].accessoryType;
					for (int i = availableAccessories.Count - 1; i > -1; i--)
					{
						if (availableAccessories[i].accessoryType == whatToExclude)
						{
							availableAccessories.RemoveAt(i);
						}
					}
					if (availableAccessories.Count > 0)
					{
						accPicked = Util.pickRandomPos(0, availableAccessories.Count);
						accessories.Add(availableAccessories[accPicked]);
					}
				}
			}
		}
		return accessories;
	}

	/// <summary>
	/// Reads the number from one race-specific portrait part: nose for Humans, mouth for Lissits,
	/// the left horn for Spriggats, the smoke plume for Shadowlings. For example, horn7L becomes 7
	/// once horn and L are stripped. int.TryParse writes 0 when parsing fails, so an unparsable
	/// part gives 0. Only races not listed here keep -1.
	/// </summary>
	private int determineGenes(PortraitValues portrait)
	{
		int genes = -1;
		if (portrait.race == "Human")
		{
			int.TryParse(portrait.nose.elementID.Replace("nose", ""), out genes);
		}
		else if (portrait.race == "Lissit")
		{
			int.TryParse(portrait.mouthSnout.elementID.Replace("mouth", ""), out genes);
		}
		else if (portrait.race == "Spriggat")
		{
			int.TryParse(portrait.hairHornsSpikes.elementID.Replace("horn", "").Replace("L", ""), out genes);
		}
		else if (portrait.race == "Shadowling")
		{
			int.TryParse(portrait.hairHornsSpikes.elementID.Replace("smokeplume", ""), out genes);
		}
		Logger.Log("character's genes determined to be " + genes.ToString() + " for purposes of romantic attraction");
		return genes;
	}

	/// <summary>
	/// Maps a class name to its default skill animation through a fixed list. A class not listed,
	/// including an unknown name, gets Rest.
	/// </summary>
	public string getDefaultSkillAnim(string charClass)
	{
		string skillAnimation = "Rest";
		if (charClass == "Psy Healer" || charClass == "Kineticist" || charClass == "Mentalist" || charClass == "Cryokineticist" || charClass == "Pyrokineticist" || charClass == "Photokineticist" || charClass == "Skiakineticist" || charClass == "Spirit" || charClass == "Dark Spriggat" || charClass == "Frost Spriggat" || charClass == "Golden Spriggat" || charClass == "Red Spriggat")
		{
			skillAnimation = "Cast";
		}
		else if (charClass == "Assassin")
		{
			skillAnimation = "Stab";
		}
		else if (charClass == "Axefighter")
		{
			skillAnimation = "Ability";
		}
		else if (charClass == "Barudit" || charClass == "Gasul")
		{
			skillAnimation = "Ability";
		}
		else if (charClass == "Bowman")
		{
			skillAnimation = "Bow";
		}
		else if (charClass == "Cavalier")
		{
			skillAnimation = "Lance";
		}
		else if (charClass == "Crossbowman")
		{
			skillAnimation = "Bayonet";
		}
		else if (charClass == "Engineer")
		{
			skillAnimation = "Build";
		}
		else if (charClass == "Spearman")
		{
			skillAnimation = "Shove";
		}
		else if (charClass == "Swordsman")
		{
			skillAnimation = "Motivate";
		}
		else if (charClass == "Bronze Golem")
		{
			skillAnimation = "Spin Saw";
		}
		else if (charClass == "Stone Golem")
		{
			skillAnimation = "Fist";
		}
		return skillAnimation;
	}

	/// <summary>
	/// Returns an empty sprite set and logs an error when the class lookup returns null.
	/// </summary>
	public string getSpriteSetForClassName(string className, List<string> raceAndGender)
	{
		string spriteSet = "";
		CharClass charClassInfo = Util.getCharClass(className);
		if (charClassInfo != null)
		{
			spriteSet = this.generateSpriteSet(charClassInfo, raceAndGender);
		}
		else
		{
			Logger.Log("ERROR: cannot retrieve spriteSet, charClassInfo for " + className + " is null!");
		}
		return spriteSet;
	}

	/// <summary>
	/// Starts from the class's sprite set. A spriteRaceOverride of the form Race:Set swaps in Set
	/// when the character's race equals Race. A null set becomes empty, and any GENDER token is
	/// replaced by the gender; for example, Body_GENDER for a Female becomes Body_Female.
	/// </summary>
	public string generateSpriteSet(CharClass charClassInfo, List<string> raceAndGender)
	{
		Logger.Log(string.Concat(new string[]
		{
			"running generateSpriteSet() in CharGen; charClassInfo.spriteSet = ",
			charClassInfo.spriteSet,
			", species = ",
			raceAndGender[0],
			", gender = ",
			raceAndGender[1]
		}));
		string spriteSet = charClassInfo.spriteSet;
		List<string> spriteRaceOverrideSplit = new List<string>();
		if (charClassInfo.spriteRaceOverride != null && charClassInfo.spriteRaceOverride.Contains(":"))
		{
			spriteRaceOverrideSplit = Util.splitStringInTwo(charClassInfo.spriteRaceOverride, ':');
		}
		if (spriteRaceOverrideSplit.Count > 1 && raceAndGender[0] == spriteRaceOverrideSplit[0])
		{
			spriteSet = spriteRaceOverrideSplit[1];
		}
		if (spriteSet == null)
		{
			spriteSet = "";
		}
		if (spriteSet.Contains("GENDER"))
		{
			spriteSet = spriteSet.Replace("GENDER", raceAndGender[1]);
		}
		Logger.Log("   spriteSet = " + spriteSet);
		return spriteSet;
	}

	/// <summary>
	/// The checks run in order: Spriggat and Golem first, then the Cavalier gallop, then silence
	/// for Shadowlings and Spirits. A Shadowling Cavalier therefore gallops, and any other case
	/// keeps outdoor footsteps.
	/// </summary>
	public string generateMoveSound(List<string> raceAndGender, string charClass)
	{
		string moveSound = "Footsteps_Outdoors";
		if (raceAndGender[0] == "Spriggat")
		{
			moveSound = "Wingflaps";
		}
		else if (raceAndGender[0] == "Golem")
		{
			moveSound = "Footsteps_Golem";
		}
		else if (charClass == "Cavalier")
		{
			moveSound = "Gallop";
		}
		else if (raceAndGender[0] == "Shadowling" || raceAndGender[0] == "Spirit")
		{
			moveSound = "";
		}
		return moveSound;
	}

	/// <summary>
	/// Returns the species' move type, or Land when the species lookup gives the NOT FOUND
	/// placeholder.
	/// </summary>
	public string generateMoveType(List<string> raceAndGender)
	{
		string moveType = "Land";
		Species speciesInfo = Util.getSpecies(raceAndGender[0]);
		if (speciesInfo.name != "NOT FOUND")
		{
			moveType = speciesInfo.moveType;
		}
		return moveType;
	}

	/// <summary>
	/// Lissits pick between their two voice sets by gender. For every other race, only Female
	/// changes the default, so None and Male both use Male.
	/// </summary>
	public string generateVoiceSet(List<string> raceAndGender)
	{
		string voiceSet = "Male";
		if (raceAndGender[0] == "Lissit")
		{
			if (raceAndGender[1] == "Female")
			{
				voiceSet = "LissitFemale";
			}
			else
			{
				voiceSet = "LissitMale";
			}
		}
		else if (raceAndGender[1] == "Female")
		{
			voiceSet = "Female";
		}
		return voiceSet;
	}

	/// <summary>
	/// Reshapes growths in three passes. First comes each trait's growthFX, a stat name and one
	/// operation separated by a comma. When that operation is exactly '+', the result is raised to
	/// at least 3. When it is exactly '-', the result is capped at 2 for physical traits and 3 for
	/// personality traits. Second, the class's growth modifiers apply their chains, adding missing
	/// stats at 0. Last, any negative growth is set to 0.
	/// </summary>
	public Dictionary<string, int> adjustGrowthsByClassEtAl(Dictionary<string, int> unadjustedGrowths, CharClass charClassInfo, List<string> _raceAndGender, List<Dictionary<string, string>> _physicalAttributes, List<Dictionary<string, string>> _personalityAttributes)
	{
		Dictionary<string, int> statGrowths = Util.cloneDictionaryStringInt(unadjustedGrowths);
		if (_physicalAttributes != null)
		{
			foreach (Dictionary<string, string> attribute in _physicalAttributes)
			{
				string attributeAdjustment = null;
				attribute.TryGetValue("growthFX", out attributeAdjustment);
				if (attributeAdjustment != null)
				{
					string[] adjustmentInfo = attributeAdjustment.Split(new char[]
					{
						','
					});
					string growth = adjustmentInfo[0];
					int growthVal = 0;
					if (statGrowths.TryGetValue(growth, out growthVal))
					{
						// Trace: a physical trait with growthFX Health,+ on a growth of 1 applies
						// operate first, and the result is then raised to 3 if it is lower.
						statGrowths[growth] = Util.operate(adjustmentInfo[1], growthVal);
						if (adjustmentInfo[1] == "+")
						{
							if (statGrowths[growth] < 3)
							{
								statGrowths[growth] = 3;
							}
						}
						else if (adjustmentInfo[1] == "-" && statGrowths[growth] > 2)
						{
							statGrowths[growth] = 2;
						}
					}
					else
					{
						Logger.Log("   discovered growthFX attribute in " + attribute["name"] + ", but could not find " + growth + " growth to adjust. Skipping!");
					}
				}
			}
		}
		// Personality traits apply after physical ones, to the already adjusted values.
		if (_personalityAttributes != null)
		{
			foreach (Dictionary<string, string> attribute2 in _personalityAttributes)
			{
				string attributeAdjustment2 = null;
				attribute2.TryGetValue("growthFX", out attributeAdjustment2);
				if (attributeAdjustment2 != null)
				{
					string[] adjustmentInfo = attributeAdjustment2.Split(new char[]
					{
						','
					});
					string growth = adjustmentInfo[0];
					int growthVal = 0;
					if (statGrowths.TryGetValue(growth, out growthVal))
					{
						statGrowths[growth] = Util.operate(adjustmentInfo[1], growthVal);
						if (adjustmentInfo[1] == "+")
						{
							if (statGrowths[growth] < 3)
							{
								statGrowths[growth] = 3;
							}
						}
						else if (adjustmentInfo[1] == "-" && statGrowths[growth] > 3)
						{
							statGrowths[growth] = 3;
						}
					}
					else
					{
						Logger.Log("   discovered growthFX attribute in " + attribute2["name"] + ", but could not find " + growth + " growth to adjust. Skipping!");
					}
				}
			}
		}
		// Class growth modifiers run after the trait adjustments, so their operations work on the
		// adjusted values.
		if (charClassInfo != null && charClassInfo.growthModifiers != null)
		{
			for (int i = 0; i < charClassInfo.growthModifiers.Count; i++)
			{
				string currStat = charClassInfo.growthModifiers[i][0];
				if (!statGrowths.ContainsKey(currStat))
				{
					statGrowths.Add(currStat, 0);
				}
				List<string> opApply = Util.splitString(charClassInfo.growthModifiers[i][1], ',');
				for (int j = 0; j < opApply.Count; j++)
				{
					statGrowths[currStat] = Util.operate(opApply[j], statGrowths[currStat]);
				}
			}
		}
		// Keys are copied to a list first, because setting values while enumerating the
		// dictionary's own keys would throw.
		List<string> statNames = new List<string>(statGrowths.Keys);
		for (int k = 0; k < statNames.Count; k++)
		{
			if (statGrowths[statNames[k]] < 0)
			{
				statGrowths[statNames[k]] = 0;
			}
		}
		return statGrowths;
	}

	/// <summary>
	/// Returns a copy of the growths with amount added to one stat, or that stat created with
	/// amount when missing. For example, Health 2 and an amount of 1 give 3.
	/// </summary>
	private Dictionary<string, int> adjustGrowth(Dictionary<string, int> unadjustedGrowths, string whichStat, int amount)
	{
		Dictionary<string, int> adjustedGrowths = Util.cloneDictionaryStringInt(unadjustedGrowths);
		int currentGrowth = 0;
		adjustedGrowths.TryGetValue(whichStat, out currentGrowth);
		if (!adjustedGrowths.ContainsKey(whichStat))
		{
			adjustedGrowths.Add(whichStat, amount);
		}
		else
		{
			amount += currentGrowth;
			adjustedGrowths[whichStat] = amount;
		}
		return adjustedGrowths;
	}

	/// <summary>
	/// Returns race, gender, sexual preference and classification, the same four-slot layout as
	/// pickRaceAndGender. Unlike that method, it does not update Util's gender counts. Race is the
	/// forced race when that is valid and the class name has no Spirit, Spriggat or Golem in it;
	/// otherwise it is a random required species of the class. Classification is always empty.
	/// </summary>
	private List<string> getRaceAndGenderFromClass(string charClass, string forceRace)
	{
		Logger.Log("running getRaceAndGenderFromClass(); charClass = " + charClass + " , forceRace = " + forceRace);
		List<string> raceAndGender = new List<string>();
		List<string> potentialRaces = new List<string>
		{
			"Human",
			"Shadowling",
			"Spriggat",
			"Spirit",
			"Golem",
			"Lissit"
		};
		if (forceRace != "" && Util.isStringInList(potentialRaces, forceRace) && !charClass.Contains("Spirit") && !charClass.Contains("Spriggat") && !charClass.Contains("Golem"))
		{
			raceAndGender.Add(forceRace);
		}
		else
		{
			CharClass classInfo = Util.getCharClass(charClass);
			raceAndGender.Add(Util.pickFromAmongStrings(classInfo.reqSpecies));
		}
		// Gender is picked from the species' gender list, and it stays None when the species is
		// unknown.
		string gender = "None";
		Species speciesInfo = Util.getSpecies(raceAndGender[0]);
		if (speciesInfo.name != "NOT FOUND")
		{
			gender = Util.pickFromAmongStrings(speciesInfo.genders);
		}
		raceAndGender.Add(gender);
		// Preference roll: 0 gives None, 1 to 4 gives All, 5 to 9 gives the character's own
		// gender. Higher rolls give the opposite gender for Male or Female, and None for any other
		// gender. Golems always get None.
		string sexPref = "None";
		if (raceAndGender[0] != "Golem")
		{
			int sexPrefIndex = Util.getRandomInt(0, 100);
			if (sexPrefIndex > 0)
			{
				if (sexPrefIndex < 5)
				{
					sexPref = "All";
				}
				else if (sexPrefIndex < 10)
				{
					sexPref = gender;
				}
				else if (gender == "Male")
				{
					sexPref = "Female";
				}
				else if (gender == "Female")
				{
					sexPref = "Male";
				}
			}
		}
		string classification = "";
		raceAndGender.Add(sexPref);
		raceAndGender.Add(classification);
		Logger.Log("   raceAndGender[0] = " + raceAndGender[0] + " , raceAndGender[1] = " + raceAndGender[1]);
		return raceAndGender;
	}

	/// <summary>
	/// Looks up a base class in a name table, and a name not found there is returned unchanged.
	/// </summary>
	public string getBaseClassForClass(string charClass)
	{
		string baseClass = charClass;
		Dictionary<string, string> essentialClasses = new Dictionary<string, string>();
		if (essentialClasses.ContainsKey(charClass))
		{
			baseClass = essentialClasses[charClass];
		}
		return baseClass;
	}

	/// <summary>
	/// Filters all classes by level, species, gender and growth requirements, then shuffles the
	/// survivors. Excluded classes are removed, and recently used classes are dropped while more
	/// than one candidate remains. Empty requirement lists, an empty first entry, or an empty race
	/// or gender on the character all count as met. excludedClasses must be non-null; it is read
	/// for the log and the removal loop.
	/// </summary>
	public List<string> getPotentialClasses(List<string> raceAndGender, Dictionary<string, int> statGrowths, List<string> excludedClasses, int characterLevel)
	{
		List<string> potentialClasses = new List<string>();
		List<CharClass> allClasses = Util.getAllCharClasses();
		Logger.Log("running getPotentialClasses() in CharGen; total classes to check = " + allClasses.Count.ToString());
		for (int i = 0; i < allClasses.Count; i++)
		{
			bool lvlReqMet = false;
			bool raceReqMet = false;
			bool genderReqMet = false;
			bool growthReqMet = false;
			// A range requirement must contain the level, and a single minimum must be met. A
			// level of -1 or below also accepts any class whose minimum is under 2.
			if (allClasses[i].reqLvl.Contains(characterLevel) && allClasses[i].reqLvl.isARange)
			{
				lvlReqMet = true;
			}
			else if (characterLevel >= allClasses[i].reqLvl.min && !allClasses[i].reqLvl.isARange)
			{
				lvlReqMet = true;
			}
			else if (characterLevel <= -1 && allClasses[i].reqLvl.min < 2)
			{
				lvlReqMet = true;
			}
			if (allClasses[i].reqSpecies != null)
			{
				if (allClasses[i].reqSpecies.Count == 0 || Util.isStringInList(allClasses[i].reqSpecies, raceAndGender[0]) || raceAndGender[0] == "")
				{
					raceReqMet = true;
				}
				else if (allClasses[i].reqSpecies[0] == "")
				{
					raceReqMet = true;
				}
			}
			else
			{
				raceReqMet = true;
			}
			if (allClasses[i].reqGender != null)
			{
				if (allClasses[i].reqGender.Count == 0 || Util.isStringInList(allClasses[i].reqGender, raceAndGender[1]) || raceAndGender[1] == "")
				{
					genderReqMet = true;
				}
				else if (allClasses[i].reqGender[0] == "")
				{
					genderReqMet = true;
				}
			}
			else
			{
				genderReqMet = true;
			}
			// Each growth requirement is a stat name, a comparison and a number, separated by
			// commas. A requirement with fewer than three parts, a non-numeric number, or a stat
			// the character has no growth in fails the class. A null growth dictionary passes
			// every class.
			if (allClasses[i].reqGrowths != null)
			{
				if (allClasses[i].reqGrowths.Count == 0 || statGrowths == null)
				{
					growthReqMet = true;
				}
				else
				{
					growthReqMet = true;
					for (int j = 0; j < allClasses[i].reqGrowths.Count; j++)
					{
						if (growthReqMet && allClasses[i].reqGrowths[j].Length > 0)
						{
							// Checking stops at the first failed requirement, because later ones
							// run only while growthReqMet is still true.
							List<string> growthData = Util.splitString(allClasses[i].reqGrowths[j], ',');
							if (growthData.Count < 1)
							{
								growthReqMet = false;
							}
							else if (!statGrowths.ContainsKey(growthData[0]) || growthData.Count < 3)
							{
								growthReqMet = false;
							}
							else if (!Util.isStringANumber(growthData[2]))
							{
								growthReqMet = false;
							}
							else
							{
								growthReqMet = Util.compareValues(statGrowths[growthData[0]], growthData[1], int.Parse(growthData[2]));
							}
						}
					}
				}
			}
			else
			{
				growthReqMet = true;
			}
			if (lvlReqMet && raceReqMet && genderReqMet && growthReqMet)
			{
				potentialClasses.Add(allClasses[i].name);
			}
		}
		Logger.Log("   DONE. " + potentialClasses.Count.ToString() + " possible classes, " + excludedClasses.Count.ToString() + " excluded classes");
		// The shuffle randomizes which candidate survives the recent-class pruning below.
		if (potentialClasses.Count == 0)
		{
			Logger.Log("   ERROR: this character does not meet the requirements of any available class!");
		}
		else
		{
			potentialClasses = Util.shuffleStrings(potentialClasses);
		}
		// Both loops walk backwards, so RemoveAt does not shift entries that are yet to be
		// visited.
		for (int k = potentialClasses.Count - 1; k >= 0; k--)
		{
			for (int j = excludedClasses.Count - 1; j >= 0; j--)
			{
				if (potentialClasses[k] == excludedClasses[j])
				{
					potentialClasses.RemoveAt(k);
					break;
				}
			}
		}
		// The count check runs for each class, so removal stops once one class is left. With A and
		// B both recent, B is removed first and A survives as the last candidate.
		for (int l = potentialClasses.Count - 1; l >= 0; l--)
		{
			if (potentialClasses.Count > 1)
			{
				for (int j = Util.lastClasses.Count - 1; j >= 0; j--)
				{
					if (potentialClasses[l] == Util.lastClasses[j])
					{
						potentialClasses.RemoveAt(l);
						break;
					}
				}
			}
		}
		return potentialClasses;
	}

	/// <summary>
	/// Picks a random qualifying class. When none qualifies it falls back to the species' default
	/// class, or to Kineticist when the species is unknown. The choice is recorded in
	/// Util.lastClasses even for a fallback, so getPotentialClasses avoids it next time while
	/// alternatives exist.
	/// </summary>
	public CharClass pickClass(List<string> raceAndGender, Dictionary<string, int> statGrowths, List<string> excludedClasses, int charLevel)
	{
		Logger.Log(string.Concat(new object[]
		{
			"running pickClass(); charLevel = ",
			charLevel.ToString(),
			"; raceAndGender[0] = ",
			raceAndGender[0],
			" , raceAndGender[1] = ",
			raceAndGender[1]
		}));
		string chosenClass = "none";
		List<string> potentialClasses = this.getPotentialClasses(raceAndGender, statGrowths, excludedClasses, charLevel);
		if (potentialClasses.Count == 0)
		{
			Logger.Log("   no possible classes--now falling back on species default class:");
			Species speciesInfo = Util.getSpecies(raceAndGender[0]);
			if (speciesInfo.name != "NOT FOUND")
			{
				chosenClass = speciesInfo.defaultClass;
				Logger.Log("      speciesInfo.defaultClass = " + speciesInfo.defaultClass);
			}
			else
			{
				chosenClass = "Kineticist";
				Logger.Log("      could not find speciesInfo for " + raceAndGender[0] + "; defaulting to Kineticist");
			}
		}
		else
		{
			Logger.Log("   picking from " + potentialClasses.Count.ToString() + " possible classes...");
			chosenClass = Util.pickFromAmongStrings(potentialClasses);
		}
		Logger.Log("   Chosen Class: " + chosenClass);
		CharClass classInfo = Util.getCharClass(chosenClass);
		Util.updateLastClasses(chosenClass);
		return classInfo;
	}

	/// <summary>
	/// Spreads the class's growthPoints over its forced growth stats, or over Health and Energy
	/// when none are listed, in shuffled order. The first pass draws each stat's points from a
	/// weighted list of 1 to 4, culled against what must stay in reserve. Once every stat has had a
	/// turn, the remaining points go out 1 at a time over reshuffled stats. The loop stops after 50
	/// steps even if points remain, and growthPoints of 0 gives an empty result.
	/// </summary>
	public Dictionary<string, int> generateStatGrowthsForClass(CharClass charClassInfo)
	{
		Dictionary<string, int> statGrowthForClass = new Dictionary<string, int>();
		List<string> allStats = new List<string>();
		int totalPoints = charClassInfo.growthPoints;
		if (charClassInfo.forceGrowthStats != null)
		{
			allStats = Util.cloneStringList(charClassInfo.forceGrowthStats);
		}
		else
		{
			allStats.Add("Health");
			allStats.Add("Energy");
		}
		allStats = Util.shuffleStrings(allStats);
		int currStat = 0;
		bool growOneByOne = false;
		int safetyVar = 0;
		// Each pass over the stats requires the list to be non-empty, since the first index is
		// read.
		while (totalPoints > 0 && safetyVar < 50)
		{
			// The draw list repeats values to weight them: 1 three times, 2 four times, 3 twice
			// and 4 once.
			string statKey = allStats[currStat];
			List<int> availablePoints = new List<int>
			{
				1,
				1,
				1,
				2,
				2,
				2,
				2,
				3,
				3,
				4
			};
			int pointsToAdd = 0;
			int totalAvailable = totalPoints;
			if (!growOneByOne)
			{
				// Example: 6 points, 3 stats, first stat gives 6 - 2 = 4, leaving 1 for each of the other 2.
				totalAvailable -= allStats.Count - 1 - currStat;
				availablePoints = Util.cullInts(availablePoints, -9999, totalAvailable, -9999);
				pointsToAdd = Util.pickFromAmongInts(availablePoints);
			}
			else
			{
				pointsToAdd = 1;
			}
			if (statGrowthForClass.ContainsKey(statKey))
			{
				statGrowthForClass[statKey] += pointsToAdd;
				Logger.Log(string.Concat(new string[]
				{
					"    ",
					safetyVar.ToString(),
					": adding ",
					pointsToAdd.ToString(),
					" to ",
					statKey,
					" growth"
				}));
			}
			else
			{
				statGrowthForClass.Add(statKey, pointsToAdd);
				Logger.Log(string.Concat(new string[]
				{
					"   ",
					safetyVar.ToString(),
					": picked ",
					pointsToAdd.ToString(),
					" as ",
					statKey,
					" growth"
				}));
			}
			totalPoints -= pointsToAdd;
			currStat++;
			// After one full pass the order is reshuffled and every later step adds exactly 1.
			if (currStat == allStats.Count)
			{
				allStats = Util.shuffleStrings(allStats);
				currStat = 0;
				growOneByOne = true;
			}
			safetyVar++;
		}
		Logger.Log("     generateStatGrowthsForClass() results:");
		foreach (KeyValuePair<string, int> kvp in statGrowthForClass)
		{
			Logger.Log(string.Concat(new string[]
			{
				"     - ",
				kvp.Key,
				" growth: ",
				kvp.Value.ToString()
			}));
		}
		return statGrowthForClass;
	}

	/// <summary>
	/// Rolls race-based growths for characters whose class is picked afterwards. The point total is
	/// the species' growthPoints plus a random pick from its bonusGrowthPoints, or 8 for an unknown
	/// species. Stats come from the species' baseGrowthStats: an entry A/B picks one, and a pick
	/// written A^B adds both. Util keeps running counts of Strength and Psy growths across
	/// characters. When those counts drift apart, the lagging stat is added here, nudging later
	/// characters toward it.
	/// </summary>
	private Dictionary<string, int> generateStatGrowths(List<string> raceAndGender)
	{
		Dictionary<string, int> statGrowths = new Dictionary<string, int>();
		// pastGrowthDivergence is the gap between the two counts; for example, Strength 5 and Psy
		// 2 give 3.
		int pastGrowthDivergence = Mathf.Abs(Util.lastStrengthGrowths - Util.lastPsyGrowths);
		bool growAdjustmentHappened = false;
		Logger.Log(string.Concat(new string[]
		{
			">>> running generateStatGrowths()! Psy count: ",
			Util.lastPsyGrowths.ToString(),
			"  Strength count: ",
			Util.lastStrengthGrowths.ToString(),
			"; pastGrowthDivergence = ",
			pastGrowthDivergence.ToString()
		}));
		List<string> statsNeedingGrowths = new List<string>();
		int totalPoints = 8;
		bool strGrowthGiven = false;
		bool psyGrowthGiven = false;
		Species speciesInfo = Util.getSpecies(raceAndGender[0]);
		Logger.Log(string.Concat(new object[]
		{
			"  speciesInfo.name = ",
			speciesInfo.name,
			"; speciesInfo.growthPoints = ",
			speciesInfo.growthPoints.ToString(),
			"; speciesInfo.bonusGrowthPoints = ",
			speciesInfo.bonusGrowthPoints
		}));
		if (speciesInfo.name != "NOT FOUND")
		{
			totalPoints = speciesInfo.growthPoints + Util.pickFromAmongInts(speciesInfo.bonusGrowthPoints);
			for (int j = 0; j < speciesInfo.baseGrowthStats.Count; j++)
			{
				// A stat can appear more than once in the list, and each appearance is its own
				// share of the first pass.
				if (speciesInfo.baseGrowthStats[j].Contains<char>('/'))
				{
					string pickedStat = Util.pickFromString(speciesInfo.baseGrowthStats[j], '/');
					if (pickedStat.Contains("^"))
					{
						List<string> combinedStats = Util.splitString(pickedStat, '^');
						for (int k = 0; k < combinedStats.Count; k++)
						{
							statsNeedingGrowths.Add(combinedStats[k]);
						}
					}
					else
					{
						statsNeedingGrowths.Add(pickedStat);
					}
				}
				else
				{
					statsNeedingGrowths.Add(speciesInfo.baseGrowthStats[j].ToString());
				}
			}
		}
		else
		{
			statsNeedingGrowths = new List<string>
			{
				"Health",
				"Energy"
			};
		}
		statsNeedingGrowths = Util.shuffleStrings(statsNeedingGrowths);
		Logger.Log(string.Concat(new string[]
		{
			"  statsNeedingGrowths.Count = ",
			statsNeedingGrowths.Count.ToString(),
			": ",
			Util.concatenateStringList(statsNeedingGrowths, ", ", true, 0)
		}));
		// A gap above 2 adds the lagging stat when the species lists it and bumps its count. For
		// example, Strength 5 and Psy 2 add Psy and raise Psy to 3.
		if (pastGrowthDivergence > 2)
		{
			Logger.Log("ADJUSTING GROWTHS FOR BALANCE");
			if (Util.lastStrengthGrowths > Util.lastPsyGrowths)
			{
				if (speciesInfo.baseGrowthStats.Contains("Psy"))
				{
					statsNeedingGrowths.Add("Psy");
					Util.lastPsyGrowths++;
				}
			}
			else if (speciesInfo.baseGrowthStats.Contains("Strength"))
			{
				statsNeedingGrowths.Add("Strength");
				Util.lastStrengthGrowths++;
			}
		}
		// A character with only one of the two stats bumps that stat's count now. A character with
		// both is settled after points are assigned, by which stat received more.
		if (Util.isStringInList(statsNeedingGrowths, "Strength"))
		{
			strGrowthGiven = true;
		}
		if (Util.isStringInList(statsNeedingGrowths, "Psy"))
		{
			psyGrowthGiven = true;
		}
		if (strGrowthGiven && psyGrowthGiven)
		{
			growAdjustmentHappened = true;
		}
		else if (strGrowthGiven)
		{
			Util.lastStrengthGrowths++;
		}
		else if (psyGrowthGiven)
		{
			Util.lastPsyGrowths++;
		}
		Logger.Log(string.Concat(new string[]
		{
			"assigning base stat growths to ",
			statsNeedingGrowths.Count.ToString(),
			" stats; totalPoints = ",
			totalPoints.ToString()
		}));
		int safetyVar = 0;
		int currUnassignedStat = 0;
		bool growOneByOne = false;
		// This distribution works like generateStatGrowthsForClass: a culled weighted draw on the
		// first pass, then 1 point at a time, for at most 50 steps.
		while (totalPoints > 0 && safetyVar < 50)
		{
			string pickedStat = statsNeedingGrowths[currUnassignedStat];
			List<int> availablePoints = new List<int>
			{
				1,
				1,
				1,
				2,
				2,
				2,
				2,
				3,
				3,
				4
			};
			int pointsToAdd = 0;
			int totalAvailable = totalPoints;
			if (!growOneByOne)
			{
				// This reserves one point for each stat still to come in this pass. With 6 points,
				// 3 stats and the first stat, the draw is culled against 4.
				totalAvailable -= statsNeedingGrowths.Count - 1 - currUnassignedStat;
				availablePoints = Util.cullInts(availablePoints, -9999, totalAvailable, -9999);
				pointsToAdd = Util.pickFromAmongInts(availablePoints);
			}
			else
			{
				pointsToAdd = 1;
			}
			if (statGrowths.ContainsKey(pickedStat))
			{
				statGrowths[pickedStat] += pointsToAdd;
			}
			else
			{
				statGrowths.Add(pickedStat, pointsToAdd);
			}
			totalPoints -= pointsToAdd;
			currUnassignedStat++;
			if (currUnassignedStat == statsNeedingGrowths.Count)
			{
				statsNeedingGrowths = Util.shuffleStrings(statsNeedingGrowths);
				currUnassignedStat = 0;
				growOneByOne = true;
			}
			// When points run out before the first pass ends, every listed stat still without a
			// growth gets 1. The final total can therefore exceed the rolled points.
			if (totalPoints == 0 && !growOneByOne)
			{
				for (int l = 0; l < statsNeedingGrowths.Count; l++)
				{
					string statToCheck = statsNeedingGrowths[l];
					if (!statGrowths.ContainsKey(statToCheck))
					{
						statGrowths.Add(statToCheck, 1);
					}
					else if (statGrowths[statToCheck] == 0)
					{
						statGrowths[statToCheck] = 1;
					}
				}
			}
			safetyVar++;
		}
		// When both stats were present, their final growths decide which count is bumped, and ties
		// go to Psy.
		if (growAdjustmentHappened)
		{
			if (!statGrowths.ContainsKey("Strength"))
			{
				statGrowths.Add("Strength", 1);
				Util.lastPsyGrowths++;
			}
			if (!statGrowths.ContainsKey("Psy"))
			{
				statGrowths.Add("Psy", 1);
				Util.lastStrengthGrowths++;
			}
			if (statGrowths["Strength"] > statGrowths["Psy"])
			{
				Util.lastStrengthGrowths++;
			}
			else if (statGrowths["Psy"] >= statGrowths["Strength"])
			{
				Util.lastPsyGrowths++;
			}
		}
		Logger.Log("     generateStatGrowths() results:");
		foreach (KeyValuePair<string, int> kvp in statGrowths)
		{
			Logger.Log("          - " + kvp.Key + " growth: " + kvp.Value.ToString());
		}
		return statGrowths;
	}

	/// <summary>
	/// Scores the personality traits by how many chosen dialogue lines require them, weighted by
	/// line type. Attack is worth 5; Deployment, Victory, Greeting and Greeting Response 4; Defeat
	/// 3; Background and Like 2; Heal 12 for healers; and any other type 1. Returns the dominant
	/// trait followed by its expression, with ties going to the first trait. Golems get an empty
	/// list, and the score list has two slots, matching pickPersonalityAttributes, which returns at
	/// most two traits.
	/// </summary>
	private List<string> pickFacialExpression(List<string> raceAndGender, List<Dictionary<string, string>> personalityAttributes, string charClass, List<Dictionary<string, string>> dialogueSentences, bool isAHealer)
	{
		List<string> facialExpChecks = new List<string>();
		if (raceAndGender[0] != "Golem")
		{
			List<string> personalityAttributesList = this.listCharAttributeNames(personalityAttributes);
			List<int> attrPointsList = new List<int>
			{
				0,
				0
			};
			int highestTabulation = -1;
			for (int i = 0; i < dialogueSentences.Count; i++)
			{
				if (dialogueSentences[i].ContainsKey("type"))
				{
					string attReq = null;
					dialogueSentences[i].TryGetValue("char1AttReq", out attReq);
					if (attReq != null)
					{
						// Trace: trait A, required by one Attack line and one Greeting line,
						// scores 9. Trait B, required by three Like lines, scores 6, so A is
						// dominant.
						int pointsToAdd = 1;
						if (dialogueSentences[i]["type"] == "Deployment")
						{
							pointsToAdd = 4;
						}
						else if (dialogueSentences[i]["type"] == "Attack")
						{
							pointsToAdd = 5;
						}
						else if (dialogueSentences[i]["type"] == "Victory")
						{
							pointsToAdd = 4;
						}
						else if (dialogueSentences[i]["type"] == "Defeat")
						{
							pointsToAdd = 3;
						}
						else if (dialogueSentences[i]["type"] == "Heal" & isAHealer)
						{
							// A Heal line scores 12 only for healers. For others it falls through
							// the later checks and scores 1.
							pointsToAdd = 12;
						}
						else if (dialogueSentences[i]["type"] == "Greeting")
						{
							pointsToAdd = 4;
						}
						else if (dialogueSentences[i]["type"] == "Greeting Response")
						{
							pointsToAdd = 4;
						}
						else if (dialogueSentences[i]["type"] == "Background")
						{
							pointsToAdd = 2;
						}
						else if (dialogueSentences[i]["type"] == "Like")
						{
							pointsToAdd = 2;
						}
						// A line's char1AttReq can name several traits separated by commas, and
						// each named trait the character has receives the line's points.
						foreach (string attribute in Util.splitString(attReq, ','))
						{
							for (int j = 0; j < personalityAttributesList.Count; j++)
							{
								if (attribute == personalityAttributesList[j])
								{
									attrPointsList[j] += pointsToAdd;
								}
							}
						}
					}
				}
			}
			if (attrPointsList[0] >= attrPointsList[1])
			{
				highestTabulation = 0;
			}
			else
			{
				highestTabulation = 1;
			}
			// Needs at least one named personality trait, since index 0 is always read.
			string dominantPersonalityTrait = personalityAttributesList[highestTabulation];
			facialExpChecks.Add(dominantPersonalityTrait);
			facialExpChecks.Add(Util.getFacialExpressionFromPersonalityTrait(dominantPersonalityTrait));
			Logger.Log("predominant personality trait reflected in dialogue: " + facialExpChecks[0]);
			Logger.Log("default facial expression selected: " + facialExpChecks[1]);
		}
		return facialExpChecks;
	}

	/// <summary>
	/// Re-processes the stored dialogue entry whose id matches, so its text is rebuilt with the
	/// unit's current name and details. If no entry has that id, or processing yields nothing, a
	/// fresh line of the given type is picked and processed. An empty dictionary comes back when
	/// neither works. The unit must have both tic and laugh, since element 0 of each is read.
	/// </summary>
	public Dictionary<string, string> regenerateDialogue(string id, string type, LoadedCharacter unitData, bool skipLogs = false)
	{
		this.importCharGenerationXMLFiles();
		Dictionary<string, string> encounteredDialogue = new Dictionary<string, string>();
		bool foundDialogue = false;
		if (id.Length > 0)
		{
			foreach (Dictionary<string, string> dialogueEntry in this.dialogueDictionaries)
			{
				string dialogueID = null;
				dialogueEntry.TryGetValue("id", out dialogueID);
				// A matching entry whose processing returns nothing does not stop the loop, so
				// another entry with the same id is tried next.
				if (dialogueID != null && dialogueID == id)
				{
					if (!skipLogs)
					{
						Logger.Log("found dialogueEntry that matches id " + id + "; preparing to process it anew");
					}
					List<Dictionary<string, string>> dialoguePossibilities = new List<Dictionary<string, string>>();
					dialoguePossibilities.Add(dialogueEntry);
					dialoguePossibilities = Util.processGeneratedDialogue(dialoguePossibilities, unitData.charName, unitData.raceAndGender, unitData.tic[0], unitData.laugh[0], unitData.lifeSkill, unitData.thingsLiked, 0, false, skipLogs);
					if (dialoguePossibilities.Count > 0)
					{
						encounteredDialogue = dialoguePossibilities[0];
						foundDialogue = true;
						break;
					}
					Logger.Log("ERROR: could not regenerate dialogue " + id);
				}
			}
		}
		if (!foundDialogue)
		{
			Logger.Log("found no dialogueEntry that matches id " + id + " among dialogueDictionaries; picking new " + type + " dialogue");
			List<Dictionary<string, string>> dialoguePossibilities = this.pickDialogue(1, type, unitData.raceAndGender, unitData.charClass, unitData.lifeSkill, unitData.thingsLiked, unitData.personalityAttributes, unitData.physicalAttributes, unitData.bioDetails);
			dialoguePossibilities = Util.processGeneratedDialogue(dialoguePossibilities, unitData.charName, unitData.raceAndGender, unitData.tic[0], unitData.laugh[0], unitData.lifeSkill, unitData.thingsLiked, 0, false, false);
			if (dialoguePossibilities.Count > 0)
			{
				encounteredDialogue = dialoguePossibilities[0];
			}
			else
			{
				Logger.Log("ERROR: could not regenerate dialogue " + id);
			}
		}
		return encounteredDialogue;
	}

	/// <summary>
	/// Picks lines of a type using a throwaway life skill and personality rolled for the race. It
	/// then fills -CLASS- with the class and -PREF- with a fixed term. The life skill affects only
	/// text processing, not which lines match, because pickDialogue receives null for it.
	/// </summary>
	public List<Dictionary<string, string>> generateBark(int howManyLines, string type, List<string> raceAndGender, string charClass, List<string> charName, string ticLine, string laughLine)
	{
		Logger.Log("running generateBark() in CharGen; howManyLines = " + howManyLines.ToString());
		Dictionary<string, string> lifeSkill = this.pickLifeSkill(raceAndGender);
		List<Dictionary<string, string>> personality = this.pickPersonalityAttributes(raceAndGender);
		List<Dictionary<string, string>> barks = this.pickDialogue(howManyLines, type, raceAndGender, charClass, null, null, personality, null, null);
		barks = Util.processGeneratedDialogue(barks, charName, raceAndGender, ticLine, laughLine, lifeSkill, null, 0, false, false);
		for (int i = barks.Count - 1; i >= 0; i--)
		{
			string barkTxt = null;
			barks[i].TryGetValue("txt", out barkTxt);
			if (barkTxt != null)
			{
				// The replacements run after text processing, so these two tokens are still
				// present at this point.
				barkTxt = barkTxt.Replace("-CLASS-", charClass);
				barkTxt = barkTxt.Replace("-PREF-", "Commander");
				barks[i]["txt"] = barkTxt;
			}
		}
		return barks;
	}

	/// <summary>
	/// Creates relatives from the raised-by and siblings entries of the bio details. Each relative
	/// shares the character's race and the first hometown entry. Parents and siblings take the
	/// character's last name. Uncles and grandparents take it when a roll falls below 50, cousins
	/// when one falls below 25, and aunts keep their own. Each relative gets a feeling from happy,
	/// happy, angry and sad, and is warm unless a 0-99 roll falls below 20 for elders or 10 for
	/// siblings and cousins.
	/// </summary>
	private List<NPC> generateNPCs(List<string> charName, List<string> raceAndGender, Dictionary<string, List<string>> bioDetails)
	{
		Logger.Log("running generateNPCs() in CharGen");
		List<NPC> npcs = new List<NPC>();
		if (bioDetails != null)
		{
			string lastName = "";
			string hometown = "";
			if (charName.Count > 0)
			{
				// Reads index 1 for the last name; names from generateName always hold at least a
				// first and a last name.
				lastName = charName[1];
			}
			if (bioDetails.ContainsKey("hometown"))
			{
				List<string> homeList = bioDetails["hometown"];
				if (homeList.Count > 0)
				{
					hometown = homeList[0];
				}
			}
			if (bioDetails.ContainsKey("raised by"))
			{
				List<string> listOfRelations = bioDetails["raised by"];
				if (listOfRelations.Count > 0)
				{
					for (int i = 0; i < listOfRelations.Count; i++)
					{
						if (listOfRelations[i] == "mother and father")
						{
							// Cloning the race list and overriding the gender lets generateName
							// produce a first name that fits the relative; the surname is replaced
							// afterwards.
							List<string> motherGender = Util.cloneStringList(raceAndGender);
							motherGender[1] = "Female";
							List<string> motherName = this.generateName(motherGender);
							motherName[1] = lastName;
							string motherLKB = "Mom";
							// Happy is listed twice, so it is picked twice as often as angry or
							// sad.
							string motherAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool motherWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								motherWarm = false;
							}
							npcs.Add(Util.newNPC("mother", motherName, motherLKB, motherGender[0], motherGender[1], motherWarm, hometown, motherAssoc));
							List<string> fatherGender = Util.cloneStringList(raceAndGender);
							fatherGender[1] = "Male";
							List<string> fatherName = this.generateName(fatherGender);
							fatherName[1] = lastName;
							string fatherLKB = "Dad";
							string fatherAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool fatherWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								fatherWarm = false;
							}
							npcs.Add(Util.newNPC("father", fatherName, fatherLKB, fatherGender[0], fatherGender[1], fatherWarm, hometown, fatherAssoc));
						}
						else if (listOfRelations[i] == "mother")
						{
							List<string> motherGender2 = Util.cloneStringList(raceAndGender);
							motherGender2[1] = "Female";
							List<string> motherName2 = this.generateName(motherGender2);
							motherName2[1] = lastName;
							string motherLKB2 = "Mom";
							string motherAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool motherWarm2 = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								motherWarm2 = false;
							}
							npcs.Add(Util.newNPC("mother", motherName2, motherLKB2, motherGender2[0], motherGender2[1], motherWarm2, hometown, motherAssoc2));
						}
						else if (listOfRelations[i] == "father")
						{
							List<string> fatherGender2 = Util.cloneStringList(raceAndGender);
							fatherGender2[1] = "Male";
							List<string> fatherName2 = this.generateName(fatherGender2);
							fatherName2[1] = lastName;
							string fatherLKB2 = "Dad";
							string fatherAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool fatherWarm2 = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								fatherWarm2 = false;
							}
							npcs.Add(Util.newNPC("father", fatherName2, fatherLKB2, fatherGender2[0], fatherGender2[1], fatherWarm2, hometown, fatherAssoc2));
						}
						else if (listOfRelations[i] == "aunt and uncle")
						{
							List<string> auntGender = Util.cloneStringList(raceAndGender);
							auntGender[1] = "Female";
							List<string> auntName = this.generateName(auntGender);
							string auntLKB = "Auntie";
							string auntAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool auntWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								auntWarm = false;
							}
							npcs.Add(Util.newNPC("aunt", auntName, auntLKB, auntGender[0], auntGender[1], auntWarm, hometown, auntAssoc));
							List<string> uncleGender = Util.cloneStringList(raceAndGender);
							uncleGender[1] = "Male";
							List<string> uncleName = this.generateName(uncleGender);
							// A roll below 50 gives the uncle the family surname; otherwise he
							// keeps the one generated for him.
							if (Util.getRandomInt(0, 100) < 50)
							{
								uncleName[1] = lastName;
							}
							auntLKB = "Uncle";
							auntAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							auntWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								auntWarm = false;
							}
							npcs.Add(Util.newNPC("uncle", uncleName, auntLKB, uncleGender[0], uncleGender[1], auntWarm, hometown, auntAssoc));
						}
						else if (listOfRelations[i] == "aunt")
						{
							List<string> auntGender2 = Util.cloneStringList(raceAndGender);
							auntGender2[1] = "Female";
							List<string> auntName2 = this.generateName(auntGender2);
							string auntLKB2 = "Auntie";
							string auntAssoc3 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool auntWarm3 = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								auntWarm3 = false;
							}
							npcs.Add(Util.newNPC("aunt", auntName2, auntLKB2, auntGender2[0], auntGender2[1], auntWarm3, hometown, auntAssoc3));
						}
						else if (listOfRelations[i] == "uncle")
						{
							List<string> uncleGender2 = Util.cloneStringList(raceAndGender);
							uncleGender2[1] = "Male";
							List<string> uncleName2 = this.generateName(uncleGender2);
							if (Util.getRandomInt(0, 100) < 50)
							{
								uncleName2[1] = lastName;
							}
							string uncleLKB = "Uncle";
							string uncleAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool uncleWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								uncleWarm = false;
							}
							npcs.Add(Util.newNPC("uncle", uncleName2, uncleLKB, uncleGender2[0], uncleGender2[1], uncleWarm, hometown, uncleAssoc));
						}
						else if (listOfRelations[i] == "grandmother")
						{
							List<string> grandmaGender = Util.cloneStringList(raceAndGender);
							grandmaGender[1] = "Female";
							List<string> grandmaName = this.generateName(grandmaGender);
							if (Util.getRandomInt(0, 100) < 50)
							{
								grandmaName[1] = lastName;
							}
							string grandmaLKB = "Grandma";
							string grandmaAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool grandmaWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								grandmaWarm = false;
							}
							npcs.Add(Util.newNPC("grandmother", grandmaName, grandmaLKB, grandmaGender[0], grandmaGender[1], grandmaWarm, hometown, grandmaAssoc));
						}
						else if (listOfRelations[i] == "grandfather")
						{
							List<string> grandpaGender = Util.cloneStringList(raceAndGender);
							grandpaGender[1] = "Male";
							List<string> grandpaName = this.generateName(grandpaGender);
							if (Util.getRandomInt(0, 100) < 50)
							{
								grandpaName[1] = lastName;
							}
							string grandpaLKB = "Grandpa";
							string grandpaAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool grandpaWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								grandpaWarm = false;
							}
							npcs.Add(Util.newNPC("grandfather", grandpaName, grandpaLKB, grandpaGender[0], grandpaGender[1], grandpaWarm, hometown, grandpaAssoc));
						}
						else if (listOfRelations[i] == "a family friend")
						{
							List<string> friendGender = Util.cloneStringList(raceAndGender);
							if (Util.getRandomInt(0, 100) < 50)
							{
								friendGender[1] = "Male";
							}
							else
							{
								friendGender[1] = "Female";
							}
							List<string> friendName = this.generateName(friendGender);
							string friendLKB = "";
							string friendAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool friendWarm = true;
							if (Util.getRandomInt(0, 100) < 20)
							{
								friendWarm = false;
							}
							npcs.Add(Util.newNPC("grandfather", friendName, friendLKB, friendGender[0], friendGender[1], friendWarm, hometown, friendAssoc));
						}
					}
				}
			}
			if (bioDetails.ContainsKey("siblings"))
			{
				List<string> siblingsList = bioDetails["siblings"];
				if (siblingsList.Count > 0)
				{
					for (int j = 0; j < siblingsList.Count; j++)
					{
						if (siblingsList[j] == "brother and sister")
						{
							List<string> sisterGender = Util.cloneStringList(raceAndGender);
							sisterGender[1] = "Female";
							List<string> sisterName = this.generateName(sisterGender);
							sisterName[1] = lastName;
							string sisterLKB = "Sis";
							string sisterAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool sisterWarm = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName, sisterLKB, sisterGender[0], sisterGender[1], sisterWarm, hometown, sisterAssoc));
							List<string> brotherGender = Util.cloneStringList(raceAndGender);
							brotherGender[1] = "Male";
							List<string> brotherName = this.generateName(brotherGender);
							brotherName[1] = lastName;
							sisterLKB = "Bro";
							sisterAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							sisterWarm = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName, sisterLKB, brotherGender[0], brotherGender[1], sisterWarm, hometown, sisterAssoc));
						}
						else if (siblingsList[j] == "sister")
						{
							List<string> sisterGender2 = Util.cloneStringList(raceAndGender);
							sisterGender2[1] = "Female";
							List<string> sisterName2 = this.generateName(sisterGender2);
							sisterName2[1] = lastName;
							string sisterLKB2 = "Sis";
							string sisterAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool sisterWarm2 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm2 = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName2, sisterLKB2, sisterGender2[0], sisterGender2[1], sisterWarm2, hometown, sisterAssoc2));
						}
						else if (siblingsList[j] == "brother")
						{
							List<string> brotherGender2 = Util.cloneStringList(raceAndGender);
							brotherGender2[1] = "Male";
							List<string> brotherName2 = this.generateName(brotherGender2);
							brotherName2[1] = lastName;
							string brotherLKB = "Bro";
							string brotherAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool brotherWarm = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								brotherWarm = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName2, brotherLKB, brotherGender2[0], brotherGender2[1], brotherWarm, hometown, brotherAssoc));
						}
						else if (siblingsList[j] == "two sisters")
						{
							List<string> sisterGender3 = Util.cloneStringList(raceAndGender);
							sisterGender3[1] = "Female";
							List<string> sisterName3 = this.generateName(sisterGender3);
							sisterName3[1] = lastName;
							// Groups of two or three siblings get an empty short form instead of
							// Sis or Bro, and each one gets a newly rolled name.
							string sisterLKB3 = "";
							string sisterAssoc4 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool sisterWarm4 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm4 = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName3, sisterLKB3, sisterGender3[0], sisterGender3[1], sisterWarm4, hometown, sisterAssoc4));
							sisterName3 = this.generateName(sisterGender3);
							sisterName3[1] = lastName;
							sisterAssoc4 = Util.pickFromString("happy/happy/angry/sad", '/');
							sisterWarm4 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm4 = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName3, sisterLKB3, sisterGender3[0], sisterGender3[1], sisterWarm4, hometown, sisterAssoc4));
						}
						else if (siblingsList[j] == "three sisters")
						{
							List<string> sisterGender4 = Util.cloneStringList(raceAndGender);
							sisterGender4[1] = "Female";
							List<string> sisterName4 = this.generateName(sisterGender4);
							sisterName4[1] = lastName;
							string sisterLKB4 = "";
							string sisterAssoc5 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool sisterWarm5 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm5 = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName4, sisterLKB4, sisterGender4[0], sisterGender4[1], sisterWarm5, hometown, sisterAssoc5));
							sisterName4 = this.generateName(sisterGender4);
							sisterName4[1] = lastName;
							sisterAssoc5 = Util.pickFromString("happy/happy/angry/sad", '/');
							sisterWarm5 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm5 = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName4, sisterLKB4, sisterGender4[0], sisterGender4[1], sisterWarm5, hometown, sisterAssoc5));
							sisterName4 = this.generateName(sisterGender4);
							sisterName4[1] = lastName;
							sisterAssoc5 = Util.pickFromString("happy/happy/angry/sad", '/');
							sisterWarm5 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								sisterWarm5 = false;
							}
							npcs.Add(Util.newNPC("sister", sisterName4, sisterLKB4, sisterGender4[0], sisterGender4[1], sisterWarm5, hometown, sisterAssoc5));
						}
						else if (siblingsList[j] == "two brothers")
						{
							List<string> brotherGender3 = Util.cloneStringList(raceAndGender);
							brotherGender3[1] = "Male";
							List<string> brotherName3 = this.generateName(brotherGender3);
							brotherName3[1] = lastName;
							string brotherLKB3 = "";
							string brotherAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool brotherWarm2 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								brotherWarm2 = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName3, brotherLKB3, brotherGender3[0], brotherGender3[1], brotherWarm2, hometown, brotherAssoc2));
							brotherName3 = this.generateName(brotherGender3);
							brotherName3[1] = lastName;
							brotherAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							brotherWarm2 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								brotherWarm2 = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName3, brotherLKB3, brotherGender3[0], brotherGender3[1], brotherWarm2, hometown, brotherAssoc2));
						}
						else if (siblingsList[j] == "three brothers")
						{
							List<string> brotherGender4 = Util.cloneStringList(raceAndGender);
							brotherGender4[1] = "Male";
							List<string> brotherName4 = this.generateName(brotherGender4);
							brotherName4[1] = lastName;
							string brotherLKB4 = "";
							string brotherAssoc3 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool brotherWarm3 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								brotherWarm3 = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName4, brotherLKB4, brotherGender4[0], brotherGender4[1], brotherWarm3, hometown, brotherAssoc3));
							brotherName4 = this.generateName(brotherGender4);
							brotherName4[1] = lastName;
							brotherAssoc3 = Util.pickFromString("happy/happy/angry/sad", '/');
							brotherWarm3 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								brotherWarm3 = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName4, brotherLKB4, brotherGender4[0], brotherGender4[1], brotherWarm3, hometown, brotherAssoc3));
							brotherName4 = this.generateName(brotherGender4);
							brotherName4[1] = lastName;
							brotherAssoc3 = Util.pickFromString("happy/happy/angry/sad", '/');
							brotherWarm3 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								brotherWarm3 = false;
							}
							npcs.Add(Util.newNPC("brother", brotherName4, brotherLKB4, brotherGender4[0], brotherGender4[1], brotherWarm3, hometown, brotherAssoc3));
						}
						else if (siblingsList[j] == "cousin")
						{
							List<string> cousinGender = Util.cloneStringList(raceAndGender);
							if (Util.getRandomInt(0, 100) < 50)
							{
								cousinGender[1] = "Male";
							}
							else
							{
								cousinGender[1] = "Female";
							}
							List<string> cousinName = this.generateName(cousinGender);
							// A cousin shares the family surname only when the roll falls below
							// 25.
							if (Util.getRandomInt(0, 100) < 25)
							{
								cousinName[1] = lastName;
							}
							string cousinLKB = "Cuz";
							string cousinAssoc = Util.pickFromString("happy/happy/angry/sad", '/');
							bool cousinWarm = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								cousinWarm = false;
							}
							npcs.Add(Util.newNPC("cousin", cousinName, cousinLKB, cousinGender[0], cousinGender[1], cousinWarm, hometown, cousinAssoc));
						}
						else if (siblingsList[j] == "two cousins")
						{
							List<string> cousinGender2 = Util.cloneStringList(raceAndGender);
							if (Util.getRandomInt(0, 100) < 50)
							{
								cousinGender2[1] = "Male";
							}
							else
							{
								cousinGender2[1] = "Female";
							}
							List<string> cousinName2 = this.generateName(cousinGender2);
							if (Util.getRandomInt(0, 100) < 25)
							{
								cousinName2[1] = lastName;
							}
							string cousinLKB2 = "";
							string cousinAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							bool cousinWarm2 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								cousinWarm2 = false;
							}
							npcs.Add(Util.newNPC("cousin", cousinName2, cousinLKB2, cousinGender2[0], cousinGender2[1], cousinWarm2, hometown, cousinAssoc2));
							cousinGender2 = Util.cloneStringList(raceAndGender);
							if (Util.getRandomInt(0, 100) < 50)
							{
								cousinGender2[1] = "Male";
							}
							else
							{
								cousinGender2[1] = "Female";
							}
							cousinName2 = this.generateName(cousinGender2);
							if (Util.getRandomInt(0, 100) < 25)
							{
								cousinName2[1] = lastName;
							}
							cousinLKB2 = "";
							cousinAssoc2 = Util.pickFromString("happy/happy/angry/sad", '/');
							cousinWarm2 = true;
							if (Util.getRandomInt(0, 100) < 10)
							{
								cousinWarm2 = false;
							}
							npcs.Add(Util.newNPC("cousin", cousinName2, cousinLKB2, cousinGender2[0], cousinGender2[1], cousinWarm2, hometown, cousinAssoc2));
						}
					}
				}
			}
		}
		Logger.Log("Generated NPCs!!!");
		for (int k = 0; k < npcs.Count; k++)
		{
			Logger.Log(string.Concat(new string[]
			{
				"  - NPCs[",
				k.ToString(),
				"]: ",
				npcs[k].relation,
				", ",
				npcs[k].getName(),
				", gender ",
				npcs[k].gender,
				", location ",
				npcs[k].location,
				", assocFeeling ",
				npcs[k].assocFeeling
			}));
		}
		return npcs;
	}

	/// <summary>
	/// Filters bioDetailData by class, race, sex, attribute requirement and exclusion, and
	/// life-skill requirement and exclusion. It then picks one entry per detail type. Each entry's
	/// reqBioDetail and exclBioDetail are checked against the details already chosen, so the order
	/// in which types are processed matters. A chosen txt is split on commas, so one entry can
	/// supply several details of its type.
	/// </summary>
	private Dictionary<string, List<string>> pickBioDetails(List<string> raceAndGender, string charClass, Dictionary<string, string> lifeSkill, List<Dictionary<string, string>> thingsLiked, List<Dictionary<string, string>> personalityAttributes, List<Dictionary<string, string>> physicalAttributes)
	{
		Logger.Log("running pickBioDetails() in CharGen");
		Dictionary<string, List<string>> bioDetails = new Dictionary<string, List<string>>();
		List<Dictionary<string, string>> detailsPossibilities = new List<Dictionary<string, string>>();
		foreach (Dictionary<string, string> possibility in this.bioDetailData)
		{
			string classReq = null;
			possibility.TryGetValue("char1Class", out classReq);
			if (Util.isRaceClassOrGenderRequirementMet(classReq, charClass))
			{
				string raceReq = null;
				possibility.TryGetValue("char1Race", out raceReq);
				if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
				{
					string sexReq = null;
					possibility.TryGetValue("char1Sex", out sexReq);
					if (Util.isRaceClassOrGenderRequirementMet(sexReq, raceAndGender[1]))
					{
						List<string> attReqs = new List<string>();
						string attsReq = null;
						possibility.TryGetValue("char1AttReq", out attsReq);
						attReqs.Add(attsReq);
						// An entry with no char1AttReq passes. Otherwise one of its
						// comma-separated names must equal the name of a like, personality trait
						// or physical trait.
						if (this.areAnyAttributesListed(attReqs, thingsLiked) || this.areAnyAttributesListed(attReqs, personalityAttributes) || this.areAnyAttributesListed(attReqs, physicalAttributes) || attReqs[0] == null)
						{
							List<string> attExcls = new List<string>();
							string attsExcl = null;
							possibility.TryGetValue("char1AttExcl", out attsExcl);
							attExcls.Add(attsExcl);
							if (!this.areAnyAttributesListed(attExcls, thingsLiked) && !this.areAnyAttributesListed(attExcls, personalityAttributes) && !this.areAnyAttributesListed(attExcls, physicalAttributes))
							{
								List<Dictionary<string, string>> lifeSkills = new List<Dictionary<string, string>>();
								lifeSkills.Add(lifeSkill);
								// A null life skill becomes a null list, which makes any
								// life-skill requirement fail and any life-skill exclusion pass.
								if (lifeSkill == null)
								{
									lifeSkills = null;
								}
								List<string> lifeSkillReqs = new List<string>();
								string lifeSkill2 = null;
								possibility.TryGetValue("lifeSkillReq", out lifeSkill2);
								lifeSkillReqs.Add(lifeSkill2);
								if (this.areAnyAttributesListed(lifeSkillReqs, lifeSkills) || lifeSkillReqs[0] == null)
								{
									List<string> lifeSkillExcls = new List<string>();
									string lifeSkill3 = null;
									possibility.TryGetValue("lifeSkillExcl", out lifeSkill3);
									lifeSkillExcls.Add(lifeSkill3);
									if (!this.areAnyAttributesListed(lifeSkillExcls, lifeSkills))
									{
										detailsPossibilities.Add(Util.cloneDictionaryStringString(possibility));
									}
								}
							}
						}
					}
				}
			}
		}
		Logger.Log("   found " + detailsPossibilities.Count.ToString() + " bio detail possibilities in total!");
		List<string> uniqueDetailTypes = new List<string>();
		// Types are gathered by scanning from the end, so they are processed in the order first
		// met from the last entry backwards.
		for (int i = detailsPossibilities.Count - 1; i >= 0; i--)
		{
			string detailType = null;
			detailsPossibilities[i].TryGetValue("detailType", out detailType);
			if (detailType != null && !Util.isStringInList(uniqueDetailTypes, detailType))
			{
				Logger.Log("   bio detail type " + uniqueDetailTypes.Count.ToString() + ": " + detailType);
				uniqueDetailTypes.Add(detailType);
			}
		}
		for (int j = 0; j < uniqueDetailTypes.Count; j++)
		{
			Logger.Log(string.Concat(new string[]
			{
				"   now picking detail type ",
				j.ToString(),
				", ",
				uniqueDetailTypes[j],
				" bio detail..."
			}));
			List<string> viablePossibilities = new List<string>();
			for (int k = 0; k < detailsPossibilities.Count; k++)
			{
				string detailType = null;
				detailsPossibilities[k].TryGetValue("detailType", out detailType);
				if (detailType != null && detailType == uniqueDetailTypes[j])
				{
					string requiredBioDetails = null;
					detailsPossibilities[k].TryGetValue("reqBioDetail", out requiredBioDetails);
					string excludedBioDetails = null;
					detailsPossibilities[k].TryGetValue("exclBioDetail", out excludedBioDetails);
					// Requirements refer to details of earlier processed types; a type processed
					// later is not visible yet.
					if (this.areBioDetailsMet(requiredBioDetails, excludedBioDetails, bioDetails))
					{
						string possDetail = null;
						detailsPossibilities[k].TryGetValue("txt", out possDetail);
						viablePossibilities.Add(possDetail);
					}
				}
			}
			// A type with no viable entry is skipped by the index check, and it adds no detail.
			int pickDetail = Util.getRandomInt(0, viablePossibilities.Count);
			if (pickDetail < viablePossibilities.Count)
			{
				Logger.Log("   bio detail(s) selected: " + viablePossibilities[pickDetail]);
				List<string> selectedDetails = Util.splitString(viablePossibilities[pickDetail], ',');
				// A type picked again appends to its earlier list instead of replacing it.
				if (bioDetails.ContainsKey(uniqueDetailTypes[j]))
				{
					bioDetails[uniqueDetailTypes[j]] = Util.combineStringLists(bioDetails[uniqueDetailTypes[j]], selectedDetails);
				}
				else
				{
					bioDetails.Add(uniqueDetailTypes[j], selectedDetails);
				}
			}
		}
		return bioDetails;
	}

	/// <summary>
	/// Applies the same filters as pickDialogue to playerReferenceTerms. Each passing term is added
	/// pointsToAdd + 1 times: 2 copies normally, and 4 when it matches one of the character's
	/// personality traits, doubling that term's odds. An empty dictionary is returned when nothing
	/// passes.
	/// </summary>
	private Dictionary<string, string> pickPlayerRef(List<string> raceAndGender, string charClass, Dictionary<string, string> lifeSkill, List<Dictionary<string, string>> thingsLiked, List<Dictionary<string, string>> personalityAttributes, List<Dictionary<string, string>> physicalAttributes, Dictionary<string, List<string>> bioDetails)
	{
		Dictionary<string, string> playerRef = new Dictionary<string, string>();
		List<Dictionary<string, string>> detailsPossibilities = new List<Dictionary<string, string>>();
		using (List<Dictionary<string, string>>.Enumerator enumerator = this.playerReferenceTerms.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Dictionary<string, string> term = enumerator.Current;
				int pointsToAdd = 1;
				string classReq = null;
				term.TryGetValue("char1Class", out classReq);
				if (Util.isRaceClassOrGenderRequirementMet(classReq, charClass))
				{
					string raceReq = null;
					term.TryGetValue("char1Race", out raceReq);
					if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
					{
						string sexReq = null;
						term.TryGetValue("char1Sex", out sexReq);
						if (Util.isRaceClassOrGenderRequirementMet(sexReq, raceAndGender[1]))
						{
							List<string> attReqs = new List<string>();
							string attsReq = null;
							term.TryGetValue("char1AttReq", out attsReq);
							attReqs.Add(attsReq);
							bool adjustForPersonality = false;
							// The personality match is checked first because it also sets the
							// extra weight.
							if (attReqs[0] != null)
							{
								adjustForPersonality = this.areAnyAttributesListed(attReqs, personalityAttributes);
							}
							if (adjustForPersonality || this.areAnyAttributesListed(attReqs, thingsLiked) || this.areAnyAttributesListed(attReqs, physicalAttributes) || attReqs[0] == null)
							{
								if (adjustForPersonality)
								{
									pointsToAdd = 3;
								}
								List<string> attExcls = new List<string>();
								string attsExcl = null;
								term.TryGetValue("char1AttExcl", out attsExcl);
								attExcls.Add(attsExcl);
								if (!this.areAnyAttributesListed(attExcls, thingsLiked) && !this.areAnyAttributesListed(attExcls, personalityAttributes) && !this.areAnyAttributesListed(attExcls, physicalAttributes))
								{
									List<Dictionary<string, string>> lifeSkills = new List<Dictionary<string, string>>();
									lifeSkills.Add(lifeSkill);
									if (lifeSkill == null)
									{
										lifeSkills = null;
									}
									List<string> lifeSkillReqs = new List<string>();
									string lifeSkill2 = null;
									term.TryGetValue("lifeSkillReq", out lifeSkill2);
									lifeSkillReqs.Add(lifeSkill2);
									if (this.areAnyAttributesListed(lifeSkillReqs, lifeSkills) || lifeSkillReqs[0] == null)
									{
										List<string> lifeSkillExcls = new List<string>();
										string lifeSkill3 = null;
										term.TryGetValue("lifeSkillExcl", out lifeSkill3);
										lifeSkillExcls.Add(lifeSkill3);
										if (!this.areAnyAttributesListed(lifeSkillExcls, lifeSkills))
										{
											string bioReq = null;
											term.TryGetValue("reqBioDetail", out bioReq);
											string bioExcl = null;
											term.TryGetValue("exclBioDetail", out bioExcl);
											if (this.areBioDetailsMet(bioReq, bioExcl, bioDetails))
											{
												// The loop runs from pointsToAdd down to 0
												// inclusive, so 1 gives 2 copies and 3 gives 4.
												for (int i = pointsToAdd; i >= 0; i--)
												{
													Dictionary<string, string> termClone = Util.cloneDictionaryStringString(term);
													detailsPossibilities.Add(termClone);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		int pickDetail = Util.getRandomInt(0, detailsPossibilities.Count);
		if (pickDetail < detailsPossibilities.Count)
		{
			playerRef = detailsPossibilities[pickDetail];
		}
		else
		{
			Logger.Log("ERROR: could not find player reference from " + detailsPossibilities.Count.ToString() + " possibilities");
		}
		return playerRef;
	}

	/// <summary>
	/// Selects up to howManyLines entries of dialogueType from dialogueDictionaries after the
	/// class, race, sex, attribute, life-skill and bio-detail filters. Personality matches are
	/// weighted as in pickPlayerRef. After each pick, every copy with the same id is removed,
	/// unless the quota is already met, so the chosen lines differ by id. An entry without an id
	/// key is never removed, so it can be picked again.
	/// </summary>
	private List<Dictionary<string, string>> pickDialogue(int howManyLines, string dialogueType, List<string> raceAndGender, string charClass, Dictionary<string, string> lifeSkill, List<Dictionary<string, string>> thingsLiked, List<Dictionary<string, string>> personalityAttributes, List<Dictionary<string, string>> physicalAttributes, Dictionary<string, List<string>> bioDetails)
	{
		List<Dictionary<string, string>> selectedDialogue = new List<Dictionary<string, string>>();
		List<Dictionary<string, string>> dialoguePossibilities = new List<Dictionary<string, string>>();
		if (dialogueType != null)
		{
			using (List<Dictionary<string, string>>.Enumerator enumerator = this.dialogueDictionaries.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Dictionary<string, string> dialogueEntry = enumerator.Current;
					string currentDialogueType = null;
					dialogueEntry.TryGetValue("type", out currentDialogueType);
					if (currentDialogueType != null)
					{
						if (dialogueType == "Player Reference")
						{
							Logger.Log("  checking dialogueDictionaries entry of type " + currentDialogueType + " for match with " + dialogueType);
						}
						if (currentDialogueType == dialogueType)
						{
							// pointsToAdd starts at 1 for each entry and rises to 3 on a
							// personality match.
							int pointsToAdd = 1;
							string classReq = null;
							dialogueEntry.TryGetValue("char1Class", out classReq);
							if (Util.isRaceClassOrGenderRequirementMet(classReq, charClass))
							{
								string raceReq = null;
								dialogueEntry.TryGetValue("char1Race", out raceReq);
								if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
								{
									string sexReq = null;
									dialogueEntry.TryGetValue("char1Sex", out sexReq);
									if (Util.isRaceClassOrGenderRequirementMet(sexReq, raceAndGender[1]))
									{
										if (dialogueType == "Player Reference")
										{
											Logger.Log("   meets any class, sex, and race requirements ");
										}
										List<string> attReqs = new List<string>();
										string attsReq = null;
										dialogueEntry.TryGetValue("char1AttReq", out attsReq);
										attReqs.Add(attsReq);
										bool adjustForPersonality = false;
										if (attReqs[0] != null)
										{
											adjustForPersonality = this.areAnyAttributesListed(attReqs, personalityAttributes);
										}
										if (adjustForPersonality || this.areAnyAttributesListed(attReqs, thingsLiked) || this.areAnyAttributesListed(attReqs, physicalAttributes) || attReqs[0] == null)
										{
											if (adjustForPersonality)
											{
												pointsToAdd = 3;
											}
											List<string> attExcls = new List<string>();
											string attsExcl = null;
											dialogueEntry.TryGetValue("char1AttExcl", out attsExcl);
											attExcls.Add(attsExcl);
											if (!this.areAnyAttributesListed(attExcls, thingsLiked) && !this.areAnyAttributesListed(attExcls, personalityAttributes) && !this.areAnyAttributesListed(attExcls, physicalAttributes))
											{
												if (dialogueType == "Player Reference")
												{
													Logger.Log("   meets any attribute requirements ");
												}
												List<Dictionary<string, string>> lifeSkills = new List<Dictionary<string, string>>();
												lifeSkills.Add(lifeSkill);
												if (lifeSkill == null)
												{
													lifeSkills = null;
												}
												List<string> lifeSkillReqs = new List<string>();
												string lifeSkill2 = null;
												dialogueEntry.TryGetValue("lifeSkillReq", out lifeSkill2);
												lifeSkillReqs.Add(lifeSkill2);
												if (this.areAnyAttributesListed(lifeSkillReqs, lifeSkills) || lifeSkillReqs[0] == null)
												{
													List<string> lifeSkillExcls = new List<string>();
													string lifeSkill3 = null;
													dialogueEntry.TryGetValue("lifeSkillExcl", out lifeSkill3);
													lifeSkillExcls.Add(lifeSkill3);
													if (!this.areAnyAttributesListed(lifeSkillExcls, lifeSkills))
													{
														string bioReq = null;
														dialogueEntry.TryGetValue("reqBioDetail", out bioReq);
														string bioExcl = null;
														dialogueEntry.TryGetValue("exclBioDetail", out bioExcl);
														if (this.areBioDetailsMet(bioReq, bioExcl, bioDetails))
														{
															if (dialogueType == "Player Reference")
															{
																Logger.Log("   meets life skill and bio detail requirements--adding to dialoguePossibilities!");
															}
															// Each entry goes into the pool as a clone, so the
															// picked dictionaries do not share the stored entry.
															for (int i = pointsToAdd; i >= 0; i--)
															{
																Dictionary<string, string> dialogueClone = Util.cloneDictionaryStringString(dialogueEntry);
																dialoguePossibilities.Add(dialogueClone);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (dialogueType == "Player Reference")
			{
				Logger.Log(string.Concat(new string[]
				{
					"     found ",
					dialoguePossibilities.Count.ToString(),
					" possible for ",
					dialogueType,
					"; howManyLines = ",
					howManyLines.ToString()
				}));
			}
			int safetyVar = 0;
			int safetyMax = 50;
			// safetyVar counts consecutive misses and is reset after each pick. A miss happens
			// only when the random index is not below the pool size, which means the pool is
			// empty. After 50 misses the method returns whatever it has, which can be fewer lines
			// than asked for.
			while (selectedDialogue.Count < howManyLines && safetyVar < safetyMax)
			{
				int dialogueToGrab = Util.getRandomInt(0, dialoguePossibilities.Count);
				safetyVar++;
				if (dialogueToGrab < dialoguePossibilities.Count)
				{
					selectedDialogue.Add(dialoguePossibilities[dialogueToGrab]);
					// An entry without an id passes an empty id for removal, which removes only
					// entries whose id is literally empty.
					string valueToCheckForDuplicates;
					if (!dialoguePossibilities[dialogueToGrab].TryGetValue("id", out valueToCheckForDuplicates))
					{
						valueToCheckForDuplicates = "";
					}
					if (selectedDialogue.Count < howManyLines)
					{
						dialoguePossibilities = this.removeDuplicateDialogue(dialoguePossibilities, valueToCheckForDuplicates);
					}
					safetyVar = 0;
				}
			}
		}
		else
		{
			Logger.Log("ERROR: list of potential lines is null!!!");
		}
		return selectedDialogue;
	}

	/// <summary>
	/// A null bioDetails allows everything. reqBioDetail is a '/'-separated list of type,detail
	/// pairs, and any one that matches is enough. Pairs without a comma are ignored, so a
	/// requirement string with no usable pair fails. exclBioDetail rejects the entry when any of
	/// its pairs matches. For example, siblings,sister/raised by,aunt passes when the siblings list
	/// has sister or the raised-by list has aunt.
	/// </summary>
	private bool areBioDetailsMet(string reqsBioDetailsStr, string exclBioDetailsStr, Dictionary<string, List<string>> bioDetails)
	{
		bool allowed = false;
		if (bioDetails != null)
		{
			bool reqsMet = true;
			bool exclsMet = true;
			if (reqsBioDetailsStr != null)
			{
				List<string> bioReqs = Util.splitString(reqsBioDetailsStr, '/');
				bool atLeastOneReqMet = false;
				int i = 0;
				while (i < bioReqs.Count)
				{
					List<string> currReq = Util.splitString(bioReqs[i], ',');
					if (currReq.Count > 1)
					{
						string typeName = currReq[0];
						string detailName = currReq[1];
						bool expectedResult = true;
						char test = detailName.First<char>();
						if (test.ToString() == "!")
						{
							expectedResult = false;
							detailName = detailName.Substring(1);
						}
						if (!expectedResult)
						{
							atLeastOneReqMet = true;
							break;
						}
						if (bioDetails.ContainsKey(typeName) && Util.isStringInList(bioDetails[typeName], detailName) == expectedResult)
						{
							atLeastOneReqMet = true;
							break;
						}
					}
					i++;
				}
				reqsMet = atLeastOneReqMet;
			}
			// Exclusions are checked only once the requirements are met.
			if (reqsMet && exclBioDetailsStr != null)
			{
				List<string> bioExcls = Util.splitString(exclBioDetailsStr, '/');
				bool atLeastOneExclMet = false;
				int j = 0;
				while (j < bioExcls.Count)
				{
					List<string> currExcl = Util.splitString(bioExcls[j], ',');
					if (currExcl.Count > 1)
					{
						string typeName2 = currExcl[0];
						string detailName2 = currExcl[1];
						if (bioDetails.ContainsKey(typeName2) && Util.isStringInList(bioDetails[typeName2], detailName2))
						{
							atLeastOneExclMet = true;
							break;
						}
					}
					j++;
				}
				exclsMet = !atLeastOneExclMet;
			}
			if (reqsMet && exclsMet)
			{
				allowed = true;
			}
		}
		else
		{
			allowed = true;
		}
		return allowed;
	}

	/// <summary>
	/// Picks the character's tic as two text forms. A roll of 0 from getRandomInt(0, 4) keeps the
	/// default, which is also what remains when nothing passes the filters. Candidates go through
	/// the same filters as laughs, without bio details. One candidate is drawn and processed, and
	/// it replaces the default only when it has both txt and altTxt.
	/// </summary>
	private List<string> pickTic(List<string> charName, List<string> raceAndGender, Dictionary<string, string> lifeSkill, string charClass, List<Dictionary<string, string>> thingsLiked, List<Dictionary<string, string>> personalityAttributes, List<Dictionary<string, string>> physicalAttributes)
	{
		List<string> ticReturn = new List<string>
		{
			"...",
			"Char1 looks uncomfortable"
		};
		if (Util.getRandomInt(0, 4) > 0)
		{
			List<Dictionary<string, string>> ticPossibilities = new List<Dictionary<string, string>>();
			foreach (Dictionary<string, string> tic in this.tics)
			{
				string classReq = null;
				tic.TryGetValue("char1Class", out classReq);
				if (Util.isRaceClassOrGenderRequirementMet(classReq, charClass))
				{
					string raceReq = null;
					tic.TryGetValue("char1Race", out raceReq);
					if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
					{
						string sexReq = null;
						tic.TryGetValue("char1Sex", out sexReq);
						if (Util.isRaceClassOrGenderRequirementMet(sexReq, raceAndGender[1]))
						{
							List<string> attReqs = new List<string>();
							string attsReq = null;
							tic.TryGetValue("char1AttReq", out attsReq);
							attReqs.Add(attsReq);
							if (this.areAnyAttributesListed(attReqs, thingsLiked) || this.areAnyAttributesListed(attReqs, personalityAttributes) || this.areAnyAttributesListed(attReqs, physicalAttributes) || attReqs[0] == null)
							{
								List<string> attExcls = new List<string>();
								string attsExcl = null;
								tic.TryGetValue("char1AttExcl", out attsExcl);
								attExcls.Add(attsExcl);
								if (!this.areAnyAttributesListed(attExcls, thingsLiked) && !this.areAnyAttributesListed(attExcls, personalityAttributes) && !this.areAnyAttributesListed(attExcls, physicalAttributes))
								{
									// The life skill is wrapped in a list here without the null
									// conversion that pickDialogue and pickBioDetails apply.
									List<Dictionary<string, string>> lifeSkills = new List<Dictionary<string, string>>();
									lifeSkills.Add(lifeSkill);
									List<string> lifeSkillReqs = new List<string>();
									string lifeSkill2 = null;
									tic.TryGetValue("lifeSkillReq", out lifeSkill2);
									lifeSkillReqs.Add(lifeSkill2);
									if (this.areAnyAttributesListed(lifeSkillReqs, lifeSkills) || lifeSkillReqs[0] == null)
									{
										List<string> lifeSkillExcls = new List<string>();
										string lifeSkill3 = null;
										tic.TryGetValue("lifeSkillExcl", out lifeSkill3);
										lifeSkillExcls.Add(lifeSkill3);
										if (!this.areAnyAttributesListed(lifeSkillExcls, lifeSkills))
										{
											Dictionary<string, string> ticClone = Util.cloneDictionaryStringString(tic);
											ticPossibilities.Add(ticClone);
										}
									}
								}
							}
						}
					}
				}
			}
			if (ticPossibilities.Count > 0)
			{
				int safetyVar = 0;
				int safetyMax = 50;
				List<Dictionary<string, string>> allowedPossibilities = new List<Dictionary<string, string>>();
				// The loop ends on the first draw that lands in range, because safetyVar jumps to
				// the maximum; it repeats only on an out-of-range index.
				while (safetyVar < safetyMax)
				{
					int ticToGrab = Util.getRandomInt(0, ticPossibilities.Count);
					safetyVar++;
					if (ticToGrab < ticPossibilities.Count)
					{
						allowedPossibilities.Add(Util.cloneDictionaryStringString(ticPossibilities[ticToGrab]));
						safetyVar = safetyMax;
					}
				}
				// Placeholder ellipses stand in for tic and laugh during processing, because this
				// character's own tic and laugh are not known yet.
				allowedPossibilities = Util.processGeneratedDialogue(allowedPossibilities, charName, raceAndGender, "...", "...", lifeSkill, thingsLiked, 0, true, false);
				if (allowedPossibilities.Count > 0)
				{
					Dictionary<string, string> possibilityClone = Util.cloneDictionaryStringString(allowedPossibilities[0]);
					string possibilityFirstLine = null;
					possibilityClone.TryGetValue("txt", out possibilityFirstLine);
					string possibilitySecLine = null;
					possibilityClone.TryGetValue("altTxt", out possibilitySecLine);
					if (possibilityFirstLine != null && possibilitySecLine != null)
					{
						List<string> tempReturn = new List<string>();
						tempReturn.Add(possibilityFirstLine);
						tempReturn.Add(possibilitySecLine);
						ticReturn = tempReturn;
					}
				}
			}
		}
		else
		{
			Logger.Log("character has no tic");
		}
		Logger.Log("generated tic string of " + ticReturn[0]);
		return ticReturn;
	}

	/// <summary>
	/// Works like pickTic, but over the laugh entries and with no chance of skipping. Its default
	/// is a plain laugh line.
	/// </summary>
	private List<string> pickLaugh(List<string> charName, List<string> raceAndGender, Dictionary<string, string> lifeSkill, string charClass, List<Dictionary<string, string>> thingsLiked, List<Dictionary<string, string>> personalityAttributes, List<Dictionary<string, string>> physicalAttributes)
	{
		List<string> ticReturn = new List<string>
		{
			" [Char1 laughs.] ",
			"Char1 laughs"
		};
		List<Dictionary<string, string>> ticPossibilities = new List<Dictionary<string, string>>();
		foreach (Dictionary<string, string> tic in this.laughs)
		{
			string classReq = null;
			tic.TryGetValue("char1Class", out classReq);
			if (Util.isRaceClassOrGenderRequirementMet(classReq, charClass))
			{
				string raceReq = null;
				tic.TryGetValue("char1Race", out raceReq);
				if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
				{
					string sexReq = null;
					tic.TryGetValue("char1Sex", out sexReq);
					if (Util.isRaceClassOrGenderRequirementMet(sexReq, raceAndGender[1]))
					{
						List<string> attReqs = new List<string>();
						string attsReq = null;
						tic.TryGetValue("char1AttReq", out attsReq);
						attReqs.Add(attsReq);
						if (this.areAnyAttributesListed(attReqs, thingsLiked) || this.areAnyAttributesListed(attReqs, personalityAttributes) || this.areAnyAttributesListed(attReqs, physicalAttributes) || attReqs[0] == null)
						{
							List<string> attExcls = new List<string>();
							string attsExcl = null;
							tic.TryGetValue("char1AttExcl", out attsExcl);
							attExcls.Add(attsExcl);
							if (!this.areAnyAttributesListed(attExcls, thingsLiked) && !this.areAnyAttributesListed(attExcls, personalityAttributes) && !this.areAnyAttributesListed(attExcls, physicalAttributes))
							{
								List<Dictionary<string, string>> lifeSkills = new List<Dictionary<string, string>>();
								lifeSkills.Add(lifeSkill);
								List<string> lifeSkillReqs = new List<string>();
								string lifeSkill2 = null;
								tic.TryGetValue("lifeSkillReq", out lifeSkill2);
								lifeSkillReqs.Add(lifeSkill2);
								if (this.areAnyAttributesListed(lifeSkillReqs, lifeSkills) || lifeSkillReqs[0] == null)
								{
									List<string> lifeSkillExcls = new List<string>();
									string lifeSkill3 = null;
									tic.TryGetValue("lifeSkillExcl", out lifeSkill3);
									lifeSkillExcls.Add(lifeSkill3);
									if (!this.areAnyAttributesListed(lifeSkillExcls, lifeSkills))
									{
										Dictionary<string, string> ticClone = Util.cloneDictionaryStringString(tic);
										ticPossibilities.Add(ticClone);
									}
								}
							}
						}
					}
				}
			}
		}
		if (ticPossibilities.Count > 0)
		{
			int safetyVar = 0;
			int safetyMax = 50;
			List<Dictionary<string, string>> allowedPossibilities = new List<Dictionary<string, string>>();
			while (safetyVar < safetyMax)
			{
				int ticToGrab = Util.getRandomInt(0, ticPossibilities.Count);
				safetyVar++;
				if (ticToGrab < ticPossibilities.Count)
				{
					allowedPossibilities.Add(Util.cloneDictionaryStringString(ticPossibilities[ticToGrab]));
					safetyVar = safetyMax;
				}
			}
			allowedPossibilities = Util.processGeneratedDialogue(allowedPossibilities, charName, raceAndGender, "...", "...", lifeSkill, thingsLiked, 0, true, false);
			if (allowedPossibilities.Count > 0)
			{
				Dictionary<string, string> possibilityClone = Util.cloneDictionaryStringString(allowedPossibilities[0]);
				string possibilityFirstLine = null;
				possibilityClone.TryGetValue("txt", out possibilityFirstLine);
				string possibilitySecLine = null;
				possibilityClone.TryGetValue("altTxt", out possibilitySecLine);
				if (possibilityFirstLine != null && possibilitySecLine != null)
				{
					List<string> tempReturn = new List<string>();
					tempReturn.Add(possibilityFirstLine);
					tempReturn.Add(possibilitySecLine);
					ticReturn = tempReturn;
				}
			}
		}
		Logger.Log("generated laugh string of " + ticReturn[0]);
		return ticReturn;
	}

	/// <summary>
	/// Works like pickTic, but over expletives, always runs, and also applies the bio-detail
	/// checks. A candidate with only txt uses that text for both forms, and the fallback is the
	/// single-entry list Wow.
	/// </summary>
	private List<string> pickExpletive(List<string> charName, List<string> raceAndGender, Dictionary<string, string> lifeSkill, string charClass, List<Dictionary<string, string>> thingsLiked, List<Dictionary<string, string>> personalityAttributes, List<Dictionary<string, string>> physicalAttributes, Dictionary<string, List<string>> bioDetails)
	{
		Logger.Log("running pickExpletive(); expletives.Count = " + this.expletives.Count.ToString());
		List<string> expletive = new List<string>
		{
			"Wow"
		};
		List<Dictionary<string, string>> expletivePossibilities = new List<Dictionary<string, string>>();
		foreach (Dictionary<string, string> tic in this.expletives)
		{
			string classReq = null;
			tic.TryGetValue("char1Class", out classReq);
			if (Util.isRaceClassOrGenderRequirementMet(classReq, charClass))
			{
				string raceReq = null;
				tic.TryGetValue("char1Race", out raceReq);
				if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
				{
					string sexReq = null;
					tic.TryGetValue("char1Sex", out sexReq);
					if (Util.isRaceClassOrGenderRequirementMet(sexReq, raceAndGender[1]))
					{
						List<string> attReqs = new List<string>();
						string attsReq = null;
						tic.TryGetValue("char1AttReq", out attsReq);
						attReqs.Add(attsReq);
						if (this.areAnyAttributesListed(attReqs, thingsLiked) || this.areAnyAttributesListed(attReqs, personalityAttributes) || this.areAnyAttributesListed(attReqs, physicalAttributes) || attReqs[0] == null)
						{
							List<string> attExcls = new List<string>();
							string attsExcl = null;
							tic.TryGetValue("char1AttExcl", out attsExcl);
							attExcls.Add(attsExcl);
							if (!this.areAnyAttributesListed(attExcls, thingsLiked) && !this.areAnyAttributesListed(attExcls, personalityAttributes) && !this.areAnyAttributesListed(attExcls, physicalAttributes))
							{
								List<Dictionary<string, string>> lifeSkills = new List<Dictionary<string, string>>();
								lifeSkills.Add(lifeSkill);
								List<string> lifeSkillReqs = new List<string>();
								string lifeSkill2 = null;
								tic.TryGetValue("lifeSkillReq", out lifeSkill2);
								lifeSkillReqs.Add(lifeSkill2);
								if (this.areAnyAttributesListed(lifeSkillReqs, lifeSkills) || lifeSkillReqs[0] == null)
								{
									List<string> lifeSkillExcls = new List<string>();
									string lifeSkill3 = null;
									tic.TryGetValue("lifeSkillExcl", out lifeSkill3);
									lifeSkillExcls.Add(lifeSkill3);
									if (!this.areAnyAttributesListed(lifeSkillExcls, lifeSkills))
									{
										string bioReq = null;
										tic.TryGetValue("reqBioDetail", out bioReq);
										string bioExcl = null;
										tic.TryGetValue("exclBioDetail", out bioExcl);
										if (this.areBioDetailsMet(bioReq, bioExcl, bioDetails))
										{
											Dictionary<string, string> ticClone = Util.cloneDictionaryStringString(tic);
											expletivePossibilities.Add(ticClone);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		Logger.Log("   expletivePossibilities.Count = " + expletivePossibilities.Count.ToString());
		if (expletivePossibilities.Count > 0)
		{
			int safetyVar = 0;
			int safetyMax = 50;
			List<Dictionary<string, string>> allowedPossibilities = new List<Dictionary<string, string>>();
			while (safetyVar < safetyMax)
			{
				int ticToGrab = Util.getRandomInt(0, expletivePossibilities.Count);
				safetyVar++;
				if (ticToGrab < expletivePossibilities.Count)
				{
					allowedPossibilities.Add(Util.cloneDictionaryStringString(expletivePossibilities[ticToGrab]));
					safetyVar = safetyMax;
					Logger.Log("  grabbed expletive in position " + ticToGrab.ToString());
				}
			}
			allowedPossibilities = Util.processGeneratedDialogue(allowedPossibilities, charName, raceAndGender, "...", "...", lifeSkill, thingsLiked, 0, true, false);
			if (allowedPossibilities.Count > 0)
			{
				Dictionary<string, string> possibilityClone = Util.cloneDictionaryStringString(allowedPossibilities[0]);
				string possibilityFirstLine = null;
				possibilityClone.TryGetValue("txt", out possibilityFirstLine);
				string possibilitySecLine = null;
				possibilityClone.TryGetValue("altTxt", out possibilitySecLine);
				if (possibilityFirstLine != null && possibilitySecLine != null)
				{
					List<string> tempReturn = new List<string>();
					tempReturn.Add(possibilityFirstLine);
					tempReturn.Add(possibilitySecLine);
					expletive = tempReturn;
				}
				else if (possibilityFirstLine != null)
				{
					List<string> tempReturn2 = new List<string>();
					tempReturn2.Add(possibilityFirstLine);
					tempReturn2.Add(possibilityFirstLine);
					expletive = tempReturn2;
				}
			}
		}
		Logger.Log("generated expletive string of " + expletive[0] + " for " + Util.concatenateStringList(charName, " ", true, 0) + "!");
		return expletive;
	}

	/// <summary>
	/// Removes entries in place, walking backwards so the indexes stay valid, and returns the same
	/// list.
	/// </summary>
	private List<Dictionary<string, string>> removeDuplicateDialogue(List<Dictionary<string, string>> dialoguePossibilities, string idToStrip)
	{
		for (int i = dialoguePossibilities.Count - 1; i >= 0; i--)
		{
			string dialogueID = null;
			dialoguePossibilities[i].TryGetValue("id", out dialogueID);
			if (dialogueID != null && dialogueID == idToStrip)
			{
				dialoguePossibilities.RemoveAt(i);
			}
		}
		return dialoguePossibilities;
	}

	/// <summary>
	/// Golems and Spirits like nothing. Others get one hobby and then one misc like, both filtered
	/// by race, and a like named in an earlier pick's charAttExcl is refused. The draw indexes each
	/// list directly, so both lists need at least one entry for the race. A pick stops after 50
	/// consecutive refusals.
	/// </summary>
	private List<Dictionary<string, string>> pickThingsLiked(List<string> raceAndGender)
	{
		List<Dictionary<string, string>> chosenAttributes = new List<Dictionary<string, string>>();
		List<int> positionsPicked = new List<int>();
		List<string> excludedLikeTypes = new List<string>();
		if (raceAndGender[0] != "Golem" && raceAndGender[0] != "Spirit")
		{
			Logger.Log("running pickThingsLiked() in CharGen! pulling from " + this.likeData.Count.ToString() + " possible likes");
			List<Dictionary<string, string>> possibleHobbies = new List<Dictionary<string, string>>();
			List<Dictionary<string, string>> possibleMisc = new List<Dictionary<string, string>>();
			foreach (Dictionary<string, string> attribute in this.likeData)
			{
				string raceReq = null;
				attribute.TryGetValue("raceReq", out raceReq);
				if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
				{
					string likeType = null;
					attribute.TryGetValue("likeType", out likeType);
					if (likeType == "hobby")
					{
						possibleHobbies.Add(attribute);
					}
					else if (likeType == "misc")
					{
						possibleMisc.Add(attribute);
					}
				}
			}
			Logger.Log("    possibleHobbies: " + possibleHobbies.Count.ToString());
			Logger.Log("    possibleMisc: " + possibleMisc.Count.ToString());
			int safetyVar = 0;
			int safetyMax = 50;
			while (chosenAttributes.Count < 1 && safetyVar < safetyMax)
			{
				int choice = Util.getRandomInt(0, possibleHobbies.Count);
				string attName = null;
				possibleHobbies[choice].TryGetValue("name", out attName);
				safetyVar++;
				if (!this.isPositionAlreadyPicked(positionsPicked, choice) && !this.isAttributeListed(excludedLikeTypes, attName))
				{
					Logger.Log("   picked hobby to like: " + attName);
					positionsPicked.Add(choice);
					chosenAttributes.Add(possibleHobbies[choice]);
					string exclChar = "";
					// The initial empty string is overwritten with null when the key is missing,
					// which is why null is checked below.
					possibleHobbies[choice].TryGetValue("charAttExcl", out exclChar);
					if (exclChar != null && exclChar.Length > 0)
					{
						excludedLikeTypes.Add(exclChar);
					}
					safetyVar = 0;
				}
			}
			safetyVar = 0;
			safetyMax = 50;
			while (chosenAttributes.Count < 2 && safetyVar < safetyMax)
			{
				int choice2 = Util.getRandomInt(0, possibleMisc.Count);
				string attName2 = null;
				possibleMisc[choice2].TryGetValue("name", out attName2);
				safetyVar++;
				if (!this.isPositionAlreadyPicked(positionsPicked, choice2) && !this.isAttributeListed(excludedLikeTypes, attName2))
				{
					Logger.Log("   picked miscellaneous thing to like: " + attName2);
					positionsPicked.Add(choice2);
					chosenAttributes.Add(possibleMisc[choice2]);
					string exclChar2 = "";
					possibleMisc[choice2].TryGetValue("charAttExcl", out exclChar2);
					if (exclChar2 != null && exclChar2.Length > 0)
					{
						excludedLikeTypes.Add(exclChar2);
					}
					safetyVar = 0;
				}
			}
		}
		Logger.Log("    chosenAttributes.Count = " + chosenAttributes.Count.ToString());
		return chosenAttributes;
	}

	/// <summary>
	/// Golems and Spirits get an empty dictionary. Others draw from the race-allowed life skills
	/// not in Util.lastLifeSkills, which requires at least one candidate. The chosen dictionary is
	/// the shared entry in lifeSkills itself, so resolving the '/' choices in name and class
	/// rewrites that entry for every later pick. Both keys must exist.
	/// </summary>
	private Dictionary<string, string> pickLifeSkill(List<string> raceAndGender)
	{
		Dictionary<string, string> chosenSkill = new Dictionary<string, string>();
		if (raceAndGender[0] != "Golem" && raceAndGender[0] != "Spirit")
		{
			Logger.Log("running pickLifeSkill() for " + raceAndGender[0] + " from list of " + this.lifeSkills.Count.ToString());
			List<Dictionary<string, string>> properLifeSkills = new List<Dictionary<string, string>>();
			foreach (Dictionary<string, string> attribute in this.lifeSkills)
			{
				string raceReq = null;
				attribute.TryGetValue("raceReq", out raceReq);
				if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
				{
					string name = null;
					attribute.TryGetValue("name", out name);
					if (!Util.isStringInList(Util.lastLifeSkills, name))
					{
						properLifeSkills.Add(attribute);
					}
				}
			}
			int pickSkill = Util.getRandomInt(0, properLifeSkills.Count);
			chosenSkill = properLifeSkills[pickSkill];
			chosenSkill["name"] = Util.pickFromString(chosenSkill["name"], '/');
			chosenSkill["class"] = Util.pickFromString(chosenSkill["class"], '/');
			Logger.Log(string.Concat(new string[]
			{
				"    CHOSE life skill ",
				chosenSkill["name"],
				"! economic background: ",
				chosenSkill["class"]
			}));
		}
		return chosenSkill;
	}

	/// <summary>
	/// Returns up to three physical traits. The first is the life skill's gainAttribute trait,
	/// looked up in the positive list and then the negative list. Then come one race-allowed
	/// positive trait and one race-allowed negative trait that the positive one does not exclude.
	/// _lifeSkill must be non-null, though an empty dictionary is fine.
	/// </summary>
	private List<Dictionary<string, string>> pickPhysicalAttributes(List<string> raceAndGender, Dictionary<string, string> _lifeSkill)
	{
		List<Dictionary<string, string>> chosenAttributes = new List<Dictionary<string, string>>();
		List<string> excludedAttributes = new List<string>();
		string lifeSkillAttributeToGrab = "";
		string lifeSkillAttribute = "";
		string lifeSkillAttributeToGrabMatch = null;
		_lifeSkill.TryGetValue("gainAttribute", out lifeSkillAttributeToGrabMatch);
		if (lifeSkillAttributeToGrabMatch != null)
		{
			bool foundAttributeMatch = false;
			foreach (Dictionary<string, string> attribute in this.physAttributesPos)
			{
				string currentAttribute = null;
				attribute.TryGetValue("name", out currentAttribute);
				if (currentAttribute == lifeSkillAttributeToGrabMatch)
				{
					foundAttributeMatch = true;
					lifeSkillAttributeToGrab = currentAttribute;
					chosenAttributes.Add(attribute);
					break;
				}
			}
			// Only one of lifeSkillAttributeToGrab and lifeSkillAttribute is set, depending on the
			// list the trait came from. That keeps the matching draw below from adding the same
			// trait twice.
			if (!foundAttributeMatch)
			{
				foreach (Dictionary<string, string> attribute2 in this.physAttributesNeg)
				{
					string currentAttribute2 = null;
					attribute2.TryGetValue("name", out currentAttribute2);
					if (currentAttribute2 == lifeSkillAttributeToGrabMatch)
					{
						foundAttributeMatch = true;
						lifeSkillAttribute = currentAttribute2;
						chosenAttributes.Add(attribute2);
						break;
					}
				}
			}
		}
		// safetyVar is shared by both draws and reset only on success. If the positive draw uses
		// up all 50 tries, the negative draw does not run at all.
		int safetyVar = 0;
		int safetyMax = 50;
		while (safetyVar < safetyMax)
		{
			int pos = Util.getRandomInt(0, this.physAttributesPos.Count);
			string raceReq = null;
			this.physAttributesPos[pos].TryGetValue("raceReq", out raceReq);
			safetyVar++;
			if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
			{
				Dictionary<string, string> posAttribute = this.physAttributesPos[pos];
				string name = null;
				posAttribute.TryGetValue("name", out name);
				if (name != lifeSkillAttributeToGrab)
				{
					chosenAttributes.Add(posAttribute);
					safetyVar = 0;
					string exclChar = "";
					this.physAttributesPos[pos].TryGetValue("charAttExcl", out exclChar);
					if (exclChar != null && exclChar.Length > 0)
					{
						excludedAttributes.Add(exclChar);
					}
					break;
				}
			}
		}
		// The negative pick must not be the life-skill trait and must not be named in the positive
		// trait's charAttExcl.
		while (safetyVar < safetyMax)
		{
			int pos2 = Util.getRandomInt(0, this.physAttributesNeg.Count);
			string raceReq2 = null;
			this.physAttributesNeg[pos2].TryGetValue("raceReq", out raceReq2);
			safetyVar++;
			if (Util.isRaceClassOrGenderRequirementMet(raceReq2, raceAndGender[0]))
			{
				string negAttribute = null;
				this.physAttributesNeg[pos2].TryGetValue("name", out negAttribute);
				if (negAttribute != lifeSkillAttribute)
				{
					if (!this.isAttributeListed(excludedAttributes, negAttribute))
					{
						safetyVar = 0;
						Dictionary<string, string> negAttributeClone = this.physAttributesNeg[pos2];
						chosenAttributes.Add(negAttributeClone);
						break;
					}
				}
			}
		}
		return chosenAttributes;
	}

	/// <summary>
	/// Draws up to two distinct personality traits allowed for the race. It skips recent ones in
	/// Util.lastPersonalities and any named in an earlier pick's charAttExcl, and stops after 50
	/// consecutive rejected draws, so fewer than two can come back.
	/// </summary>
	private List<Dictionary<string, string>> pickPersonalityAttributes(List<string> raceAndGender)
	{
		List<Dictionary<string, string>> chosenAttributes = new List<Dictionary<string, string>>();
		List<int> positionsPicked = new List<int>();
		List<string> excludedPersonalityTypes = new List<string>();
		int safetyVar = 0;
		int safetyMax = 50;
		if (raceAndGender[0] != "Golem" && raceAndGender[0] != "Golem")
		{
			while (chosenAttributes.Count < 2 && safetyVar < safetyMax)
			{
				int choice = Util.getRandomInt(0, this.persAttributes.Count);
				if (!this.isPositionAlreadyPicked(positionsPicked, choice))
				{
					string raceReq = null;
					this.persAttributes[choice].TryGetValue("raceReq", out raceReq);
					if (Util.isRaceClassOrGenderRequirementMet(raceReq, raceAndGender[0]))
					{
						string attributeName = null;
						this.persAttributes[choice].TryGetValue("name", out attributeName);
						if (!this.isAttributeListed(excludedPersonalityTypes, attributeName) && !Util.isStringInList(Util.lastPersonalities, attributeName))
						{
							chosenAttributes.Add(this.persAttributes[choice]);
							positionsPicked.Add(choice);
							safetyVar = 0;
							string exclChar = "";
							this.persAttributes[choice].TryGetValue("charAttExcl", out exclChar);
							if (exclChar != null && exclChar.Length > 0)
							{
								excludedPersonalityTypes.Add(exclChar);
							}
						}
					}
				}
				// safetyVar rises on every draw, including successful ones, after the reset to 0
				// on success.
				safetyVar++;
			}
		}
		return chosenAttributes;
	}

	/// <summary>
	/// Returns the name of each attribute that has one. Null input gives null, not an empty list.
	/// </summary>
	private List<string> listCharAttributeNames(List<Dictionary<string, string>> charAttributes)
	{
		List<string> charAttriubuteNames = new List<string>();
		if (charAttributes != null)
		{
			foreach (Dictionary<string, string> attribute in charAttributes)
			{
				string attributeName = null;
				attribute.TryGetValue("name", out attributeName);
				if (attributeName != null)
				{
					charAttriubuteNames.Add(attributeName);
				}
			}
		}
		else
		{
			charAttriubuteNames = null;
		}
		return charAttriubuteNames;
	}

	/// <summary>
	/// Returns true when any attribute name equals any comma-separated name in any of the
	/// requirement strings; null strings are skipped. A null attribute list gives false. For
	/// example, requirement Brave,Shy and traits Shy and Tall give true.
	/// </summary>
	private bool areAnyAttributesListed(List<string> listOfAttributes, List<Dictionary<string, string>> charAttributes)
	{
		bool attributesListed = false;
		List<string> charAttriubuteNames = this.listCharAttributeNames(charAttributes);
		if (charAttributes != null)
		{
			foreach (string element in charAttriubuteNames)
			{
				foreach (string singleCriteriaStr in listOfAttributes)
				{
					if (singleCriteriaStr != null)
					{
						foreach (string criteria in Util.splitString(singleCriteriaStr, ','))
						{
							if (criteria == element)
							{
								attributesListed = true;
								break;
							}
						}
					}
				}
			}
		}
		return attributesListed;
	}

	/// <summary>
	/// Returns true when any attribute's name key equals the given name; entries without a name
	/// never match.
	/// </summary>
	private bool isAttributePresent(List<Dictionary<string, string>> attributes, string newAttributeName)
	{
		bool attributePresent = false;
		foreach (Dictionary<string, string> attribute in attributes)
		{
			string attributeName = null;
			attribute.TryGetValue("name", out attributeName);
			if (attributeName != null && attributeName == newAttributeName)
			{
				attributePresent = true;
				break;
			}
		}
		return attributePresent;
	}

	/// <summary>
	/// Returns true when the name equals any comma-separated entry of any non-null string in the
	/// list, as used for charAttExcl exclusions.
	/// </summary>
	private bool isAttributeListed(List<string> listOfAttributes, string newAttributeName)
	{
		bool attributesListed = false;
		foreach (string singleCriteriaStr in listOfAttributes)
		{
			if (singleCriteriaStr != null)
			{
				foreach (string criteria in Util.splitString(singleCriteriaStr, ','))
				{
					if (criteria == newAttributeName)
					{
						attributesListed = true;
						break;
					}
				}
			}
		}
		return attributesListed;
	}

	/// <summary>
	/// A linear scan over the indexes already picked; returns true on the first match.
	/// </summary>
	private bool isPositionAlreadyPicked(List<int> positionsPicked, int newPosition)
	{
		bool positionPicked = false;
		for (int i = positionsPicked.Count - 1; i >= 0; i--)
		{
			if (positionsPicked[i] == newPosition)
			{
				positionPicked = true;
				break;
			}
		}
		return positionPicked;
	}

	/// <summary>
	/// Returns race, gender, sexual preference and classification. Golems get None for gender and
	/// preference. For other races, when Util's male and female counts differ by more than 2, the
	/// lagging gender is chosen; otherwise a random draw decides. The chosen gender's count rises
	/// either way. Classification is always empty.
	/// </summary>
	private List<string> pickRaceAndGender(List<string> potentialRaces)
	{
		List<string> raceAndGender = new List<string>();
		string race = Util.pickFromAmongStrings(potentialRaces);
		string gender = "None";
		if (race != "Golem")
		{
			// Trace: with lastMales 6 and lastFemales 3 the gap is 3, so Female is chosen and
			// lastFemales becomes 4.
			if (Mathf.Abs(Util.lastMales - Util.lastFemales) > 2)
			{
				if (Util.lastMales > Util.lastFemales)
				{
					gender = "Female";
					Util.lastFemales++;
				}
				else
				{
					gender = "Male";
					Util.lastMales++;
				}
			}
			else if (Util.getRandomInt(0, 2) == 0f)
			{
				gender = "Male";
				Util.lastMales++;
			}
			else
			{
				gender = "Female";
				Util.lastFemales++;
			}
		}
		string sexPref = "None";
		if (race != "Golem")
		{
			int sexPrefIndex = Util.getRandomInt(0, 100);
			// Preference roll: 0 gives None, 1 to 10 gives All, 11 to 21 gives the character's own
			// gender, and higher gives the opposite gender.
			if (sexPrefIndex > 0)
			{
				if (sexPrefIndex < 11)
				{
					sexPref = "All";
				}
				else if (sexPrefIndex < 22)
				{
					sexPref = gender;
				}
				else if (gender == "Male")
				{
					sexPref = "Female";
				}
				else if (gender == "Female")
				{
					sexPref = "Male";
				}
			}
		}
		string classification = "";
		Logger.Log(string.Concat(new string[]
		{
			"   picked race ",
			race,
			", gender ",
			gender,
			", sexPref ",
			sexPref
		}));
		raceAndGender.Add(race);
		raceAndGender.Add(gender);
		raceAndGender.Add(sexPref);
		raceAndGender.Add(classification);
		return raceAndGender;
	}

	public List<string> getGendersFromSpecies(string species)
	{
		List<string> genders = new List<string>();
		if (species == "Golem")
		{
			genders.Add("None");
		}
		else
		{
			genders.Add("Male");
			genders.Add("Female");
		}
		return genders;
	}

	public List<string> getSpriteGendersFromSpecies(string species)
	{
		List<string> genders = new List<string>();
		if (species == "Golem" || species == "Shadowling")
		{
			genders.Add("");
		}
		else
		{
			genders.Add("M");
			genders.Add("F");
		}
		return genders;
	}

	/// <summary>
	/// Returns the first name, the last name and then any nicknames. First names come from
	/// Util.allNames entries whose race matches, with Spirits using Human names, and whose category
	/// is the gender or Both; names in excludedNames are skipped. Only Humans get a last name,
	/// either a whole LastName entry or a LastBegin part joined to a LastEnd part. Nicknames are
	/// gathered from the first name and every surname part.
	/// </summary>
	public List<string> generateName(List<string> raceAndGender)
	{
		// Names load on demand when Util.allNames is still null.
		if (Util.allNames == null)
		{
			this.importCharGenerationXMLFiles();
		}
		List<string> generatedName = new List<string>();
		string firstName = "";
		string lastName = "";
		List<string> nicknames = new List<string>();
		string nameFromRace = raceAndGender[0];
		if (nameFromRace == "Spirit")
		{
			nameFromRace = "Human";
		}
		string nameFromGender = raceAndGender[1];
		// A gender of Either becomes Male or Female at random, for name lookup only.
		if (nameFromGender == "Either")
		{
			nameFromGender = Util.pickFromAmongStrings(new List<string>
			{
				"Male",
				"Female"
			});
		}
		Logger.Log(string.Concat(new string[]
		{
			"running generateName() in CharGen; nameFromRace = ",
			nameFromRace,
			", gender = ",
			nameFromGender
		}));
		List<string> firstNamePool = new List<string>();
		List<List<string>> nicksPool = new List<List<string>>();
		if (Util.allNames != null)
		{
			if (Util.allNames.Count > 0)
			{
				for (int i = Util.allNames.Count - 1; i >= 0; i--)
				{
					if (Util.allNames[i].race == nameFromRace)
					{
						if (Util.allNames[i].subCategory == "Both" || Util.allNames[i].subCategory == nameFromGender)
						{
							if (!Util.isStringInList(this.excludedNames, Util.allNames[i].name))
							{
								CharName currName = Util.allNames[i];
								firstNamePool.Add(currName.name);
								nicksPool.Add(currName.nicknames);
							}
						}
					}
				}
			}
			else
			{
				Logger.Log("   somehow, Util.allNames.Count = " + Util.allNames.Count.ToString());
			}
		}
		else
		{
			Logger.Log("   ERROR: Util.allNames = null for some reason");
		}
		// If exclusions removed every candidate, the search runs again without them. The race must
		// have at least one first name of the gender, or the pick below fails.
		if (firstNamePool.Count == 0)
		{
			Logger.Log("   weeded out all viable names; trying again, without excluding duplicates!");
			nicksPool = new List<List<string>>();
			for (int j = Util.allNames.Count - 1; j >= 0; j--)
			{
				if (Util.allNames[j].race == nameFromRace)
				{
					if (Util.allNames[j].subCategory == "Both" || Util.allNames[j].subCategory == nameFromGender)
					{
						CharName currName2 = Util.allNames[j];
						firstNamePool.Add(currName2.name);
						nicksPool.Add(currName2.nicknames);
					}
				}
			}
		}
		int typicalFirstPick = Util.getRandomInt(0, firstNamePool.Count);
		firstName = firstNamePool[typicalFirstPick];
		// nicksPool stays parallel to firstNamePool, so the same index gives the chosen name's
		// nicknames; a null nickname list becomes empty.
		nicknames = new List<string>(nicksPool[typicalFirstPick] ?? new List<string>());
		if (nameFromRace == "Human")
		{
			List<CharName> beginnings = new List<CharName>();
			List<CharName> ends = new List<CharName>();
			for (int k = Util.allNames.Count - 1; k >= 0; k--)
			{
				if (Util.allNames[k].race == nameFromRace)
				{
					if (Util.allNames[k].subCategory == "LastName" || Util.allNames[k].subCategory == "LastBegin")
					{
						beginnings.Add(Util.allNames[k]);
					}
					else if (Util.allNames[k].subCategory == "LastEnd")
					{
						ends.Add(Util.allNames[k]);
					}
				}
			}
			// Whole surnames and beginnings sit in one pool, so both compete in the same draw.
			int typicalLastPick = Util.getRandomInt(0, beginnings.Count);
			lastName = beginnings[typicalLastPick].name;
			if (beginnings[typicalLastPick].nicknames != null)
			{
				foreach (string nick in beginnings[typicalLastPick].nicknames)
				{
					nicknames.Add(nick);
				}
			}
			// A beginning drops every ending named in its exclusions before an ending is drawn.
			if (beginnings[typicalLastPick].subCategory == "LastBegin")
			{
				lastName = beginnings[typicalLastPick].name;
				char letter = lastName.Last<char>();
				string firstLetter = letter.ToString();
				for (int m = 0; m < beginnings[typicalLastPick].exclusions.Count; m++)
				{
					for (int n = ends.Count - 1; n >= 0; n--)
					{
						if (ends[n].name == beginnings[typicalLastPick].exclusions[m])
						{
							ends.RemoveAt(n);
						}
					}
				}
				typicalLastPick = Util.getRandomInt(0, ends.Count);
				string lastNamePart2 = ends[typicalLastPick].name;
				// When the ending starts with the letter the beginning ends with, that letter is
				// dropped once. For example, Stonn and nhart give Stonnhart.
				letter = lastNamePart2.First<char>();
				if (letter.ToString() == firstLetter)
				{
					lastNamePart2 = lastNamePart2.Substring(1, lastNamePart2.Length - 1);
				}
				lastName += lastNamePart2;
				if (ends[typicalLastPick].nicknames != null)
				{
					foreach (string nick2 in ends[typicalLastPick].nicknames)
					{
						nicknames.Add(nick2);
					}
				}
			}
		}
		Logger.Log(string.Concat(new string[]
		{
			"   NAME CHOSEN: ",
			firstName,
			", lastName ",
			lastName
		}));
		generatedName.Add(firstName);
		generatedName.Add(lastName);
		foreach (string newNickname in nicknames)
		{
			generatedName.Add(newNickname);
		}
		return generatedName;
	}

	private void Update()
	{
	}

	/// <summary>
	/// One loader is reused for every XML file, and each step reads its parsed output right after
	/// loading.
	/// </summary>
	private LoadXML xmlLoader = new LoadXML();

	/// <summary>
	/// This is set only when every import step has finished, and it makes later import calls do
	/// nothing.
	/// </summary>
	private bool importedFiles;

	/// <summary>
	/// Holds the first names that generateName avoids. generateRecruit replaces it every time and
	/// generateChar replaces it when given a list; otherwise it persists between calls.
	/// </summary>
	private List<string> excludedNames = new List<string>();

	/// <summary>
	/// Life-skill entries filled by splitAttributes; pickLifeSkill rewrites the '/' choices in the
	/// entries it returns.
	/// </summary>
	private List<Dictionary<string, string>> lifeSkills;

	/// <summary>
	/// Physical traits whose posOrNeg is pos, from which one is drawn per character.
	/// </summary>
	private List<Dictionary<string, string>> physAttributesPos;

	/// <summary>
	/// Physical traits whose posOrNeg is neg, from which one is drawn per character.
	/// </summary>
	private List<Dictionary<string, string>> physAttributesNeg;

	/// <summary>
	/// Personality trait entries; pickPersonalityAttributes draws up to two from them.
	/// </summary>
	private List<Dictionary<string, string>> persAttributes;

	/// <summary>
	/// Every attribute entry whose type matched no other category; dialogue pickers filter it by
	/// type and id.
	/// </summary>
	private List<Dictionary<string, string>> dialogueDictionaries;

	/// <summary>
	/// Bio detail entries, each with a detailType and a txt of comma-separated details.
	/// </summary>
	private List<Dictionary<string, string>> bioDetailData;

	/// <summary>
	/// Like entries, split by likeType into hobby and misc when picked.
	/// </summary>
	private List<Dictionary<string, string>> likeData;

	/// <summary>
	/// Tic entries, whose txt and altTxt give the two forms of the tic.
	/// </summary>
	private List<Dictionary<string, string>> tics;

	/// <summary>
	/// Laugh entries, read the same way as tics.
	/// </summary>
	private List<Dictionary<string, string>> laughs;

	/// <summary>
	/// Expletive entries; an entry with only txt is used for both forms.
	/// </summary>
	private List<Dictionary<string, string>> expletives;

	/// <summary>
	/// Player reference terms whose txt becomes the unit's playerRef.
	/// </summary>
	private List<Dictionary<string, string>> playerReferenceTerms;

	/// <summary>
	/// The UNIVERSAL VALUES class; generateStats applies its base stat modifiers to every character
	/// before the class and species modifiers.
	/// </summary>
	private CharClass universalClassValues;
}
