using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic; // allows us to use Lists 
using System.Linq;
using System.Text.RegularExpressions; // used to remove html from text


// date-related --------------------------------------------------------
public static partial class Util { 

	// ---------- getDaysPassedForDate() ----------
	public static int getDaysPassedForDate( int day, int month, int year ){
		// get the amount of days passed since the start of the game at a particular date
		Logger.Log( "running getDaysPassedForDate() in Util; day = " + day.ToString() + ", month = " + month.ToString() + ", year = " + year.ToString() );
		Logger.Log( "                                 start date = " + startMonth.ToString() + "/" + startDay.ToString() + "/" + startYear.ToString() );

		int retval = 0;
		int num1 = year - startYear; // get difference in years
		// month comes in as a 0-based index and is shifted to match startMonth, which is 1-based.
		int num2 = ( ( month + 1 ) - startMonth ); // get difference in months

		// Each unit (days, months, years) is differenced on its own, so a day earlier than
		// startDay gives a negative part that the month and year parts make up for. Example: with
		// 28-day months, startDay 5 and startMonth 3, day 1 of index 3 in the same year gives -4 +
		// 28 = 24.
		retval = day - startDay;
		retval += ( num2 * daysInAMonth ); // mults months diff by num of days in a month
		retval += ( num1 * daysInAYear ); // mults year diff by num of days in a year (for months)

		Logger.Log( "           calculatedDaysPassed = " + retval.ToString() );

		return retval;
	}

	// ---------- getDateString() ----------
	public static string getDateString( int afterDaysNum ){
		// get a date string
		Logger.Log( "running getDateString() in Util; afterDaysNum = " + afterDaysNum.ToString() + ", start date = " + startMonth.ToString() + "/" + startDay.ToString() + "/" + startYear.ToString() );

		List<string> numericalDate = getDate( afterDaysNum );
		string num = "th";
		// The suffix only looks at the whole string, so days 21, 22, 23 get "th"; days 1, 2 and 3
		// are the only ones that get st/nd/rd.
		if( numericalDate[0] == "1" ){
			num = "st";
		}
		else if( numericalDate[0] == "2" ){
			num = "nd";
		}
		else if( numericalDate[0] == "3" ){
			num = "rd";
		}

		string retval = numericalDate[0] + num + " of " + numericalDate[1] + ", " + numericalDate[2];

		Logger.Log( "   current date: " + retval );

		return retval;
	}

	// ---------- getDateNumerically() ----------
	public static List<int> getDateNumerically( int afterDaysNum ){
		// get a date numerically
		int tempMonth = startMonth - 1;

		List<int> retval = new List<int>();

		// if afterDaysNum = 0, get the start date
		if( afterDaysNum == 0 ){
			// Day 0 returns startDay, and the else branch counts on from startDay of the start
			// month.
			retval.Add( startDay );
			retval.Add( tempMonth );
			retval.Add( startYear );
		}
		else { // else, get the date calculated from daysPassed
			// Integer division already truncates before the cast, so FloorToInt changes nothing;
			// e.g. with 28-day months and a 336-day year, 700 days gives 2 years.
			int numOfYears = Mathf.FloorToInt( (float)( ( afterDaysNum + startDay - 1 ) / daysInAYear ) ); // get the number of years that have passed with at least 1 day
			int remainder = ( afterDaysNum + startDay - 1 ) % daysInAYear; // divide remainder by 365 to get the number of days that have progressed that year
			// Continuing the example: 700 % daysInAYear is 28, and 28 / 28 gives 1 month.
			int numOfMonths = Mathf.FloorToInt( (float)( remainder / daysInAMonth ) ); // get the number of months from remainder
			remainder = remainder % daysInAMonth; // divide remainder by 28 (number of days in a month)
			// Day numbers are 1-based, so a remainder of 0 becomes day 1. In the example 28 % 28
			// is 0, so the date is day 1 of month startMonth-1+1, year startYear+2.
			remainder++; // remainder will default to 0 on last day; add 1 to it to fix this
			retval.Add( remainder ); // add remainder to retval to get the day
			// The month wraps at the end of the year, and each wrap advances the year by one.
			retval.Add( ( tempMonth + numOfMonths ) % monthNames.Count ); // add numOfMonths to start date month
			retval.Add( numOfYears + ( ( tempMonth + numOfMonths ) / monthNames.Count ) + startYear ); // add numOfYears to retval to get the current date's year
		}

		return retval;
	}

	// ---------- getDate() ----------
	public static List<string> getDate( int afterDaysNum ){
		// get a list [ day, month, year ] for the current date
		Logger.Log( "running getDate() in Util; afterDaysNum = " + afterDaysNum.ToString() + ", start date = " + startMonth.ToString() + "/" + startDay.ToString() + "/" + startYear.ToString() );

		List<int> startingDate = getDateNumerically( afterDaysNum );

		List<string> retval = new List<string>();
		retval.Add( startingDate[0].ToString() );
		retval.Add( monthNames[ startingDate[1] ] );
		retval.Add( startingDate[2].ToString() );

		return retval;
	}

	// ---------- getDayOfMonth() ----------
	public static int getDayOfMonth(){
		// converts daysPassed into the day of a month of the current year (NOT daysPassed)
		Logger.Log( "running getDayOfMonth() in Util; daysPassed = " + daysPassed.ToString() + ", start date = " + startMonth.ToString() + "/" + startDay.ToString() + "/" + startYear.ToString() );

		// This is shifted by the start day before the modulo, so the result is 0-based (0 to
		// daysInAMonth-1) and does not match the 1-based day from getDateNumerically.
		int tempDays = daysPassed + ( startDay - 1 );
		tempDays = tempDays % daysInAMonth; // get remainder, then drop the barely-started day count into it

		Logger.Log( "   days left over after accounting for months passed (0-27):" + tempDays.ToString() );

		return tempDays;
	}

	// ---------- getDayOfWeek() ----------
	public static int getDayOfWeek(){
		// converts daysPassed into the day of a week of the current month (NOT daysPassed)
		Logger.Log( "running getDayOfWeek() in Util; daysPassed = " + daysPassed.ToString() + ", start date = " + startMonth.ToString() + "/" + startDay.ToString() + "/" + startYear.ToString() );

		// This gives the same 0-based offset as getDayOfMonth, taken modulo the week length. Day 0
		// of the game falls on startDay-1 of the week cycle.
		int tempDays = daysPassed + ( startDay - 1 );
		tempDays = tempDays % daysInAWeek; // get remainder, then drop the barely-started day count into it

		Logger.Log( "   days left over after accounting for weeks passed (0-6):" + tempDays.ToString() );

		return tempDays;
	}

	// ---------- getTimeDesc() ----------
	public static string getTimeDesc( int daysPassedOfEvent ){
		// returns a string of words describing how long ago an event occured
		// daysPassedOfEvent will typically be a daysPassed value stored in an event
		string retval = "";

		// These checks run in order and the ranges are contiguous, so each day gap maps to exactly
		// one phrase. A future event (larger than daysPassed) fails every range and falls through
		// to "years ago".
		if( daysPassedOfEvent == daysPassed ){ // today
			retval = "earlier today";
		}
		else if( daysPassedOfEvent == daysPassed - 1 ){ // yesterday
			retval = "yesterday";
		}
		else if( isWithinRange( daysPassedOfEvent, daysPassed - 7, daysPassed - 2 ) ){ // 1 week
			retval = "last week";
		}
		else if( isWithinRange( daysPassedOfEvent, daysPassed - 27, daysPassed - 8 ) ){ // more than 3 days, less than 1 month
			retval = "a few weeks ago";
		}
		else if( isWithinRange( daysPassedOfEvent, daysPassed - 55, daysPassed - 28 ) ){ // 1 month
			retval = "last month";
		}
		else if( isWithinRange( daysPassedOfEvent, daysPassed - 279, daysPassed - 56 ) ){ // less than 10 months
			retval = "a few months ago";
		}
		else if( isWithinRange( daysPassedOfEvent, daysPassed - 559, daysPassed - 280 ) ){ // 1 year
			retval = "last year";
		}
		else if( isWithinRange( daysPassedOfEvent, daysPassed - 839, daysPassed - 560 ) ){ // 2-3 years
			retval = "a couple of years ago";
		}
		else { // a long time ago!
			retval = "years ago";
		}

		return retval;
	}

	// ---------- dezerializeScheduledEvents() ----------
	public static void deserializeScheduledEvents( List<string> serializedScheduledEvents ){
		// dezerializes serializedScheduledEvents (which is a List of Strings) into the CalendarSchedule
		calendarSchedule = new CalendarSchedule();
		if( serializedScheduledEvents != null ){
			for( int i = 0; i < serializedScheduledEvents.Count; i++ ){
				// Splitting in two lets the event part keep any further '|' characters. Entries
				// without a separator or with a non-integer day number are skipped without any
				// message.
				List<string> scheduledEvent = splitStringInTwo( serializedScheduledEvents[i], '|' );
				if( scheduledEvent.Count > 1 ){
					int addOnDay = 0;
					if( int.TryParse( scheduledEvent[0], out addOnDay ) ){ // try to convert scheduledEvent[0] to an int
						// add each event (in serializedScheduledEvents[1], split by a comma)
						calendarSchedule.addWholeDay( addOnDay, splitString( scheduledEvent[1], ',' ) );
					}
				}
			}
		}
		// This runs after every day is added, so the review sees the whole loaded schedule.
		calendarSchedule.reviewSchedule();
	}

	// ---------- serializeScheduledEvents() ----------
	public static List<string> serializeScheduledEvents(){
		// serializes CalendarSchedule into a List of Strings, which is returned
		List<string> retval = new List<string>();

		List<CalendarDay> fullSchedule = calendarSchedule.getFullSchedule();
		for( int day = 0; day < fullSchedule.Count; day++ ){ // for each CalendarDay of the schedule
			List<CalendarEvent> currentDayEvents = fullSchedule[day].getAllEvents(); // get all events
			List<string> eventStrings = new List<string>();
			for( int eventNum = 0; eventNum < currentDayEvents.Count; eventNum++ ){ // for each CalendarEvent in that day
				eventStrings.Add( currentDayEvents[eventNum].GetString() );
			}
			// save day's string serialized; needs to look like this:
			// AFTER_DAYS_NUM_HERE|EVENT_STRING_HERE (can have multiple events, split by comma)
			retval.Add( fullSchedule[day].dayNum.ToString() + '|' + concatenateStringList( eventStrings, "," ) );
		}

		return retval;
	}

	// ---------- scheduleEvent() ----------
	public static void scheduleEvent( int forDay, string eventName, string eventIcon, bool canShare ){
		// schedules an event on a day in the calendar
		// forDay in this function is simply an integer value signifying x number of days from now, with now being day 0
		Logger.Log( "running scheduleEvent() in Util; forDay = " + forDay.ToString() + ", eventName = " + eventName + ", eventIcon = " + eventIcon + ", canShare = " + canShare.ToString() );
		// Name and icon are joined with ':', so eventName should not contain ':'.
		CalendarEvent newEvent = new CalendarEvent( eventName + ':' + eventIcon );
		calendarSchedule.addEvent( forDay, newEvent, canShare );
	}

	// ---------- getDateOfScheduledEvent() ----------
	public static List<int> getDateOfScheduledEvent( string eventName ){
		// returns a List of ints representing day, month, year in numerical form
		List<int> retval = new List<int>();

		List<CalendarDay> daysWithEvent = calendarSchedule.daysWithEvent( eventName ); // query the CalendarSchedule
		if( daysWithEvent.Count > 0 ){
			// Only the first matching day is returned; an empty list means no day has the event.
			retval = daysWithEvent[0].numericalDate; // numericalDate holds [ day, month, year ] info
		}

		return retval;
	}

	// ---------- getScheduledEventsForDay() ----------
	public static CalendarDay getScheduledEventsForDay( int onDay ){
		return calendarSchedule.getDay( onDay );
	}

	// ---------- getScheduledEventsForMonth() ----------
	public static List<CalendarDay> getScheduledEventsForMonth( int forMonth ){
		// returns a List of CalendarDay containing events in that month, forMonth being, for instance: index 0-11 relative to month of current year
		Logger.Log( "running getScheduledEventsForMonth() in Util; forMonth = " + forMonth.ToString() );

		List<CalendarDay> retval = new List<CalendarDay>();

		// make sure we are passing a valid month number
		if( forMonth >= 0 && forMonth < monthNames.Count ){
			// then, get the current year
			int currentYear = getDateNumerically( daysPassed )[2];

			// get daysPassed for start of month
			int daysPassedForStartOfMonth = getDaysPassedForDate( 1, forMonth, currentYear );
			Logger.Log( "   start of month " + forMonth.ToString() + ", year " + currentYear.ToString() + ", represents " + daysPassedForStartOfMonth.ToString() + " days passed since start of game" );

			// then factor in days from daysPassedForStartOfMonth to daysPassedForStartOfMonth + daysInAMonth
			for( int daysFromStartOfMonth = daysPassedForStartOfMonth; daysFromStartOfMonth < (daysPassedForStartOfMonth + daysInAMonth); daysFromStartOfMonth++ ){
				if( calendarSchedule.eventsOnDay( daysFromStartOfMonth ) > 0 ){
					// get the CalendarDay if it has any event -- add it to retval
					retval.Add( calendarSchedule.getDay( daysFromStartOfMonth ) );
				}
			}
		}

		Logger.Log( "       done checking -- returning list with " + retval.Count.ToString() + " CalendarDay entries" );
		return retval;
	}

	// Helpers ==========================================

	public static Color stringToColor( string str ){
		List<string> strAsNums = splitString( str, ',' );
		float r = 1f;
		float g = 1f;
		float b = 1f;
		float a = 1f;
		// At least three components are needed; with fewer the color stays opaque white. A
		// component that fails to parse becomes 0, because TryParse writes 0 on failure.
		if( strAsNums.Count > 2 ){
			float.TryParse( strAsNums[0], out r );
			float.TryParse( strAsNums[1], out g );
			float.TryParse( strAsNums[2], out b );
			if( strAsNums.Count > 3 ){
				float.TryParse( strAsNums[3], out a );
			}
		}
		return new Color( r, g, b, a );
	}

	public static Color createColor( int r, int g, int b, int a = 255 ){
		// The 0-255 channels map to Unity's 0-1 floats; e.g. 128 becomes about 0.502. Values are
		// not clamped.
		return new Color( (float)r / 255f, (float)g / 255f, (float)b / 255f, (float)a / 255f );
	}

	public static List<ArmyInfo> getDefaultArmyInfo( int numberOfArmies ){
		// returns a List of ArmyInfo of NumberOfArmies number with default info
		// needed when a player wants to load the 'template' InitialBattleInfo
		List<ArmyInfo> retval = new List<ArmyInfo>();

		// create a default ArmyInfo for each possible army (up to 6)
		ArmyInfo armyInfo1 = new ArmyInfo();
		armyInfo1.num = 0;
		armyInfo1.armyName = "Army 1";
		armyInfo1.colorName = "Blue";
		armyInfo1.isHuman = true;
		armyInfo1.resetStats();

		ArmyInfo armyInfo2 = new ArmyInfo();
		armyInfo2.num = 1;
		armyInfo2.armyName = "Army 2";
		armyInfo2.colorName = "Red";
		armyInfo2.isHuman = false;
		armyInfo2.resetStats();

		ArmyInfo armyInfo3 = new ArmyInfo();
		armyInfo3.num = 2;
		armyInfo3.armyName = "Army 3";
		armyInfo3.colorName = "Green";
		armyInfo3.isHuman = false;
		armyInfo3.resetStats();

		ArmyInfo armyInfo4 = new ArmyInfo();
		armyInfo4.num = 3;
		armyInfo4.armyName = "Army 4";
		armyInfo4.colorName = "Yellow";
		armyInfo4.isHuman = false;
		armyInfo4.resetStats();

		ArmyInfo armyInfo5 = new ArmyInfo();
		armyInfo5.num = 4;
		armyInfo5.armyName = "Army 5";
		armyInfo5.colorName = "Purple";
		armyInfo5.isHuman = false;
		armyInfo5.resetStats();

		ArmyInfo armyInfo6 = new ArmyInfo();
		armyInfo6.num = 5;
		armyInfo6.armyName = "Army 6";
		armyInfo6.colorName = "Black";
		armyInfo6.isHuman = false;
		armyInfo6.resetStats();

		// add each ArmyInfo to retval
		retval = new List<ArmyInfo>();
		retval.Add( armyInfo1 );
		retval.Add( armyInfo2 );
		// Armies 1 and 2 are always returned, so a count below 2 still gives two armies. Counts
		// above 6 are capped at 6.
		if( numberOfArmies > 2 ){ retval.Add( armyInfo3 ); }
		if( numberOfArmies > 3 ){ retval.Add( armyInfo4 ); }
		if( numberOfArmies > 4 ){ retval.Add( armyInfo5 ); }
		if( numberOfArmies > 5 ){ retval.Add( armyInfo6 ); }

		return retval;
	}

	public static string getUnitTooltipText( LoadedCharacter unitData, bool isHumanControlled ){
		// takes a LoadedCharacter instance and adds all relevant info from character.stats to the string, then returns it
		string retval = "";

		if( unitData != null ){ // if unitData is not null, try to process data
			// Name and Level will always be in stats
			retval = unitData.getName(); // never needs to check unitName[0]
			if( unitData.stats.ContainsKey("Level") ){
				if( unitData.category == "character" ){ // is a character
					if( !unitData.isGeneric && isHumanControlled ){ // also show level, but only if human-controlled and not a generic unit (from Mook)
						// This reads "Experience" without a ContainsKey check, so a
						// human-controlled non-generic character must have that stat.
						retval += "|Level " + unitData.stats["Level"].ToString() + " " + unitData.charClass + " (" + unitData.stats["Experience"].ToString() + "/" + unitData.getExpToLevel().ToString() + ")"; // showing exp (XX/XXX) when isHumanControlled, but not for generic (Mook)
					}
					else { // not human-controlled or is generic unit -- don't show exp
						retval += "|Level " + unitData.stats["Level"].ToString() + " " + unitData.charClass; // that's all
					}
				}
				else if( unitData.isADoor() ){ // is a door
					retval += "|[" + unitData.moveType + "]";
				}
				else { // object with no class, just moveType ("Passability") and Level (which isn't used as level, but Passability rating, as below)
					retval += "|Passability: " + unitData.moveType;
				}
			}
			if( unitData.stats.ContainsKey("Health") ){
				retval += "|" + unitData.getHealth().ToString() + "/" + unitData.stats["Health"].ToString();
			}
			if( unitData.stats.ContainsKey("Energy") ){ // don't show energy for units who have no energy (rocks, tanks, etc)
				retval += "|" + unitData.getEnergy().ToString() + "/" + unitData.stats["Energy"].ToString();
			}
			if( unitData.stats.ContainsKey("Max Steps") && unitData.category == "character" ){
				retval += "|" + unitData.getSteps().ToString() + "/" + unitData.stats["Max Steps"].ToString();
			}
			else{
				// An empty field keeps the '|'-separated field positions the same for units with
				// and without steps, so the reader of this string can rely on the order.
				retval += "|"; // only characters have steps; need to add seperator if unit is not a character
			}
			if( unitData.stats.ContainsKey("Counter Limit") ){
				retval += "|" + unitData.getCounterString();
			}
		}

		return retval;
	}

	public static TooltipSkillInfo getSkillTooltipInfo( string skillName, LoadedCharacter unitData, List<SpaceStatMod> unitSpaceStatMods ){
		// returns a TooltipSkillInfo object that contains info useful for creating a tooltip about a Skill
		TooltipSkillInfo retval = new TooltipSkillInfo();
		retval.skillData = getSkillData( skillName );
		retval.skillRange = getSkillRangeFromData( retval.skillData, unitData ); // range min and max
		retval.skillCost = getSkillCostFromData( retval.skillData, unitData ); // energy cost
		retval.baseDmg = getBaseDmgFromData( retval.skillData, unitData, unitSpaceStatMods ); // base damage (after bonuses/penalties)
		retval.baseAccuracy = getSkillAccuracyFromData( retval.skillData, unitData, unitSpaceStatMods ); // base accuracy (after bonuses/penalties, etc)

		// Bonus damage is added after base damage clamps negatives to 0, so a negative bonus can
		// still make the total negative.
		retval.baseDmg += getBonusDmg( retval.skillData, unitData ); // BonusDmg tag adds damage to a skill when unit has tag
		retval.bonusDmgSummary = getBonusDmgSummary( retval.skillData, unitData ); // text description of bonus dmg, if applicable

		return retval;
	}
	/// <summary>
	/// Unlike getSkillTooltipInfo, this leaves skillRange at its default.
	/// </summary>
	public static TooltipSkillInfo getSkillTooltipInfoFromData( Attack skillData, LoadedCharacter unitData, List<SpaceStatMod> unitSpaceStatMods ){
		// returns a TooltipSkillInfo object that contains info useful for creating a tooltip about a Skill, built from skillData, not skillName
		TooltipSkillInfo retval = new TooltipSkillInfo();
		retval.skillData = skillData;
		retval.skillCost = getSkillCostFromData( retval.skillData, unitData ); // energy cost
		retval.baseDmg = getBaseDmgFromData( retval.skillData, unitData, unitSpaceStatMods ); // base damage (after bonuses/penalties)
		retval.baseAccuracy = getSkillAccuracyFromData( retval.skillData, unitData, unitSpaceStatMods ); // base accuracy (after bonuses/penalties, etc)

		retval.baseDmg += getBonusDmg( retval.skillData, unitData ); // BonusDmg tag adds damage to a skill when unit has tag
		retval.bonusDmgSummary = getBonusDmgSummary( retval.skillData, unitData ); // text description of bonus dmg, if applicable

		return retval;
	}
	private static string getBonusDmgSummary( Attack skillData, LoadedCharacter unitData ){
		string retval = "";
		List<BonusDmg> totalBonusDmg = new List<BonusDmg>();

		// get BonusDmg tags from character data
		if( unitData.hasTag( "BonusDmg" ) ){
			// search with skillName first
			List<UnitTag> bonusDmgTags = unitData.getTags( "BonusDmg", skillData.skillName );
			// Tag IDs found by skill name are recorded so that the dependsUpon search does not
			// count the same tag twice.
			List<int> foundTagIDs = new List<int>();
			if( bonusDmgTags.Count > 0 ){
				for( int i = 0; i < bonusDmgTags.Count; i++ ){
					totalBonusDmg.Add( new BonusDmg( bonusDmgTags[i].stringProperty, bonusDmgTags[i].intProperty ) ); // BonusDmg tag is not independent, so we don't need to worry about depth for comparing operations
					foundTagIDs.Add( bonusDmgTags[i].tagID ); // save tagID for future comparison against duplicates
				}
			}

			// also search with dependsUpon
			if( skillData.dependsUpon.Length > 0 ){
				bonusDmgTags = unitData.getTags( "BonusDmg", skillData.dependsUpon );
				if( bonusDmgTags.Count > 0 ){
					for( int i = 0; i < bonusDmgTags.Count; i++ ){
						if( !isIntInList( foundTagIDs, bonusDmgTags[i].tagID ) ){ // don't add a tag with the same tagID (same tag, just found with two different search keywords)
							totalBonusDmg.Add( new BonusDmg( bonusDmgTags[i].stringProperty, bonusDmgTags[i].intProperty ) ); // BonusDmg tag is not independent, so we don't need to worry about depth for comparing operations
						}
					}
				}
			}

			if( totalBonusDmg.Count > 0 ){
				retval = "(Bonus <sprite name=\"Damage\">: ";
				for( int i = 0; i < totalBonusDmg.Count; i++ ){
					string sign = "+";
					// Negative amounts already format with '-', so only non-negative ones get a
					// '+'.
					if( totalBonusDmg[i].amt < 0 ){ sign = ""; } // already has "-" on negatives
					retval += sign + totalBonusDmg[i].amt.ToString() + "<sprite name=\"" + totalBonusDmg[i].element + "\">";
					if( i < ( totalBonusDmg.Count - 1 ) ){ retval += ", "; }
				}
				retval += ".)";
				Logger.Log( "      bonusDmgSummary = " + retval );
			}
		}

		return retval;
	}

	/// <summary>
	/// This must use the same de-duplication as getBonusDmgSummary so the number shown in the
	/// tooltip matches the damage dealt.
	/// </summary>
	public static int getBonusDmg( Attack skillData, LoadedCharacter unitData ){
		// get BonusDmg tags from character data; do not call this when targeting the unit, just the unit being attacked
		int retval = 0;
		if( unitData.hasTag( "BonusDmg" ) ){
			// search with skillName first
			List<UnitTag> bonusDmgTags = unitData.getTags( "BonusDmg", skillData.skillName );
			List<int> foundTagIDs = new List<int>();
			if( bonusDmgTags.Count > 0 ){
				for( int i = 0; i < bonusDmgTags.Count; i++ ){
					retval += bonusDmgTags[i].intProperty; // BonusDmg tag is not independent, so we don't need to worry about depth for comparing operations
					foundTagIDs.Add( bonusDmgTags[i].tagID ); // save tagID for future comparison against duplicates
				}
			}

			// also search with dependsUpon
			if( skillData.dependsUpon.Length > 0 ){
				bonusDmgTags = unitData.getTags( "BonusDmg", skillData.dependsUpon );
				if( bonusDmgTags.Count > 0 ){
					for( int i = 0; i < bonusDmgTags.Count; i++ ){
						if( !isIntInList( foundTagIDs, bonusDmgTags[i].tagID ) ){ // don't add a tag with the same tagID (same tag, just found with two different search keywords)
							retval += bonusDmgTags[i].intProperty; // BonusDmg tag is not independent, so we don't need to worry about depth for comparing operations
						}
					}
				}
			}
			Logger.Log( "       " + retval.ToString() + " total bonusDmg detected for skill " + skillData.skillName + "!" );
		}

		return retval;
	}

	// AttackingUnit.cs
	public static Mood getMoodData( string moodName, LoadedCharacter unitData ){
		// returns a Mood based on cross-referencing moodName w/ library of Moods
		Mood retval = new Mood();
		int indexToClone = -1;
		if( moodsLibrary != null ){
			// Searching in reverse means a later entry with the same name overrides an earlier
			// one.
			for( int i = (moodsLibrary.Count - 1); i >= 0; i-- ){ // loop in reverse so most-recently added Moods are found first (useful for modded Moods)
				if( moodName == moodsLibrary[i].name ){
					indexToClone = i;
					break;
				}
			}
		}
		if( indexToClone > -1 ){
			// a copy of the library entry, so the replacements below leave the library's text as it is
			Mood libraryMood = moodsLibrary[ indexToClone ];
			retval.name = libraryMood.name;
			retval.type = libraryMood.type;
			retval.narrPreface = libraryMood.narrPreface;
			retval.power = libraryMood.power;
			retval.duration = libraryMood.duration;
			retval.imposesStatusFX = cloneStringList( libraryMood.imposesStatusFX );
			retval.allowsCampActivities = cloneStringList( libraryMood.allowsCampActivities );
			retval.grantsCampActivities = cloneStringList( libraryMood.grantsCampActivities );
			retval.tiedToMemory = libraryMood.tiedToMemory;
			retval.tiedToChar = libraryMood.tiedToChar;
			// replace text with unit stuff
			if( retval.narrPreface != null && retval.narrPreface.Length > 0 ){
				retval.narrPreface = retval.narrPreface.Replace( "Char1", unitData.charName[ 0 ] ); // sub out Char1 with unit charName

				// look for things in {x/z/q} parentheses, and pick one of them at random; could be used to vary the narrPreface so it's not 100% always the same
				if( retval.narrPreface.Contains("{") && retval.narrPreface.Contains("/") && retval.narrPreface.Contains("}") ){ // is there at least one match?
					// This matches one '{', then any text without braces, then '}', so nested
					// braces are not handled.
					Regex regEx = new Regex("{{1}[^{}]*}{1}");
					MatchCollection matchList = regEx.Matches( retval.narrPreface );
					foreach( Match curMatch in matchList ){
						string origMatch = curMatch.ToString();
						string newMatch = origMatch;
						newMatch = newMatch.Replace( "{", "" ); // sub out
						newMatch = newMatch.Replace( "}", "" ); // and out
						newMatch = pickFromString( newMatch, '/' ); // get one of the results
						// replace; this will replace multiple instances of "{x/z/q}", but if that happened, somebody coded something wrong
						retval.narrPreface = retval.narrPreface.Replace( origMatch, newMatch );
					}
				}
			}
		}
		else {
			retval.name = "NOT FOUND";
			Logger.Log( "     could not find " + moodName + " in moodsLibrary!" );
		}
		return retval;
	}

	/**** Skill Library ****/
	public static bool doesSkillExist( string skillName ){
		bool retval = false;
		if( skillName.Length > 0 ){
			for( int i = (skillLibrary.Count - 1); i >= 0; i-- ){ // loop in reverse so most-recently added Skills are found first (useful for modded Skills)
				if( skillName == skillLibrary[i].skillName ){
					retval = true;
					break;
				}
			}
		}
		return retval;
	}
	public static int getSkillID( string skillName ){
		int indexToClone = -1;
		for( int i = (skillLibrary.Count - 1); i >= 0; i-- ){ // loop in reverse so most-recently added Skills are found first (useful for modded Skills)
			if( skillName == skillLibrary[i].skillName ){
				indexToClone = i;
				break;
			}
		}
		return indexToClone;
	}
	public static Attack getSkillData( string skillName, int skillID = -1 ){
		// The skillName.Length check below means a null skillName throws when the skillID lookup
		// fails.
		Attack retval = new Attack( null );
		int indexToClone = -1;

		if( skillID > -1 && skillID < skillLibrary.Count ){ // if skillID > -1, assume user is requesting skill by skillID ( -1 is default value for skillID when user is requesting by skillName )
			// This is a fast path for the usual case where a skill's ID equals its index.
			// Otherwise the library is scanned.
			if( skillID == skillLibrary[ skillID ].skillID ){ // if true, then skillID param matches skillID in current index being examined, meaning we can use the index provided
				indexToClone = skillID;
			}
			else { // otherwise, loop through library looking for a matching skillID
				for( int i = (skillLibrary.Count - 1); i >= 0; i-- ){ // loop in reverse so most-recently added Skills are found first (useful for modded Skills)
					if( skillID == skillLibrary[i].skillID ){
						indexToClone = i;
						break;
					}
				}
			}
		}

		if( indexToClone == -1 && skillName.Length > 0 ){ // if skillID search failed, first check that skillName isn't empty string, then do search with skillName
			for( int i = (skillLibrary.Count - 1); i >= 0; i-- ){ // loop in reverse so most-recently added Skills are found first (useful for modded Skills)
				if( skillName == skillLibrary[i].skillName ){
					indexToClone = i;
					break;
				}
			}
		}
		if( indexToClone > -1 ){
			// This returns the library entry, not a copy, so a caller that changes a class-type
			// Attack changes the library.
			retval = skillLibrary[ indexToClone ];
		}
		else {
			retval.skillName = "NOT FOUND";
		}
		return retval;
	}
	public static string getSkillAfterAttack( string skillName ){
		// return Attack.afterAttack string from skill
		return getSkillData( skillName ).afterAttack;
	}
	public static string getSkillImage( string skillName ){
		// return Attack.image string from skill
		return getSkillData( skillName ).image;
	}
	public static intRng getSkillRange( string skillName, LoadedCharacter unitData ){ 
		// return Attack.maxRange from skill, modified w/ range bonuses, considerate of unit (its classExtra traits may modify range in some way)
		return getSkillRangeFromData( getSkillData( skillName ), unitData );
	}
	public static intRng getSkillRangeFromData( Attack skillData, LoadedCharacter unitData ){ 
		// return Attack.maxRange from skill, modified w/ range bonuses, considerate of unit (its classExtra traits may modify range in some way)
		int modifiedMaxRange = skillData.maxRange;
		if( unitData != null ){
			if( unitData.hasTag( "ModSkillRange", skillData.skillName ) ){
				Logger.Log( "   found ModSkillRange tag for " + skillData.skillName + " in " + unitData.getName() + "; modifying range!" );
				// The tag is applied to the unmodified maxRange, and the range bonus below builds
				// on that result.
				modifiedMaxRange = modifyIntegerFromTag( skillData.maxRange, "ModSkillRange", skillData.skillName, skillData.dependsUpon, unitData, null );
			}
			else if( skillData.dependsUpon.Length > 0 && unitData.hasTag( "ModSkillRange", skillData.dependsUpon ) ){
				Logger.Log( "   found ModSkillRange tag for " + skillData.skillName + " in " + unitData.getName() + "; modifying range!" );
				modifiedMaxRange = modifyIntegerFromTag( skillData.maxRange, "ModSkillRange", skillData.skillName, skillData.dependsUpon, unitData, null );
			}
			// The range bonus is tested against the base maxRange, so a melee skill whose range
			// was raised by a tag still gets no bonus.
			if( skillData.maxRange > 1 ){ // apply rangeBonus if this is a ranged Attack
				if( unitData.hasTag( "RangeBonus", skillData.skillName ) ){
					Logger.Log( "   found RangeBonus tag for " + skillData.skillName + " in " + unitData.getName() + " and this is a ranged skill; modifying range!" );
					modifiedMaxRange = modifyIntegerFromTag( modifiedMaxRange, "RangeBonus", skillData.skillName, skillData.dependsUpon, unitData, null );
					Logger.Log( "   modifiedMaxRange = " + modifiedMaxRange.ToString() );
				}
				else if( skillData.dependsUpon.Length > 0 && unitData.hasTag( "RangeBonus", skillData.dependsUpon ) ){
					Logger.Log( "   found RangeBonus tag for " + skillData.skillName + " in " + unitData.getName() + "; modifying range!" );
					modifiedMaxRange = modifyIntegerFromTag( modifiedMaxRange, "RangeBonus", skillData.skillName, skillData.dependsUpon, unitData, null );
					Logger.Log( "   modifiedMaxRange = " + modifiedMaxRange.ToString() );
				}
			}
		}
		return( new intRng( skillData.minRange, modifiedMaxRange ) );
	}
	public static int getSkillCost( string skillName, LoadedCharacter unitData ){ 
		// return Attack.cost from skill
		return getSkillCostFromData( getSkillData( skillName ), unitData );
	}
	public static int getSkillCostFromData( Attack skillData, LoadedCharacter unitData ){ 
		// return Attack.cost from skill
		int retval = skillData.cost;
		if( unitData != null ){
			if( unitData.hasTag( "ModSkillCost", skillData.skillName ) ){
				retval = modifyIntegerFromTag( retval, "ModSkillCost", skillData.skillName, skillData.dependsUpon, unitData, null );
			}
			if( unitData.hasStatus( "Sick" ) ){ // if unit is sick, multiply the cost by the power of the Sick status
				// Cost is multiplied, not added to, so a Sick power of 2 doubles the cost; a power
				// of 0 would make the skill free.
				retval *= unitData.getStatusEffectPower( "Sick" );
			}
		}
		return retval;
	}
	public static int getSkillAccuracy( string skillName, LoadedCharacter unitData, List<SpaceStatMod> unitSpaceStatMods ){
		// return Attack.accuracyModifier (plus raw unit Accuracy stat) from skill, modified w/ accuracy bonuses, considerate of unit (its classExtra traits may modify accuracy in some way)
		return getSkillAccuracyFromData( getSkillData( skillName ), unitData, unitSpaceStatMods );
	}
	public static int getSkillAccuracyFromData( Attack skillData, LoadedCharacter unitData, List<SpaceStatMod> unitSpaceStatMods ){ 
		// return Attack.accuracyModifier (plus raw unit Accuracy stat) from skill, modified w/ accuracy bonuses, considerate of unit (its classExtra traits may modify accuracy in some way)
		int retval = 100;
		if( !unitData.stats.TryGetValue( "Accuracy", out retval ) ){
			retval = 100;
		}

		// factor in spaceStatMods["Accuracy"] bonus/penalty
		if( unitSpaceStatMods != null ){
			for( int i = 0; i < unitSpaceStatMods.Count; i++ ){
				if( unitSpaceStatMods[i].statName == "Accuracy" ){
					retval += unitSpaceStatMods[i].amount;
				}
			}
		}

		retval += skillData.accuracyModifier;
		// The general tag check comes first and is called with an empty skill name. If it is
		// present, the skill-specific branch never runs.
		if( unitData.hasTag( "ModSkillAccuracy" ) ){
			retval = modifyIntegerFromTag( retval, "ModSkillAccuracy", "", skillData.dependsUpon, unitData, null );
		}
		else if( unitData.hasTag( "ModSkillAccuracy", skillData.skillName ) ){
			retval = modifyIntegerFromTag( retval, "ModSkillAccuracy", skillData.skillName, skillData.dependsUpon, unitData, null );
		}

		// Blinded subtracts and Clarity adds after all tags, so tag operations such as
		// multiplication do not scale these status powers.
		retval -= unitData.getStatusEffectPower("Blinded"); // check blinded statusEffect
		retval += unitData.getStatusEffectPower("Clarity"); // check clarity statusEffect
		return retval;
	}
	public static int modifyIntegerFromTag( int amount, string tagName, string usingSkill, string dependsUpon, LoadedCharacter unitData, LoadedCharacter targetData = null ){
		// for tags that modify an integer, such as a skillRange or damage amount
		// uses a generic UnitTag on unitData, applying each of the tag's operations to amount
		bool useSkillName = unitData.hasTag( tagName, usingSkill );
		bool useDependsUpon = false;
		// The skill-name match takes precedence; dependsUpon is used only when no tag is keyed by
		// the skill's own name.
		if( !useSkillName && dependsUpon.Length > 0 ){ // if skill is not using skillName, check dependsUpon
			useDependsUpon = unitData.hasTag( tagName, dependsUpon );
			if( useDependsUpon ){
				usingSkill = dependsUpon; // switch usingSkill to dependsUpon string for getTags() below
			}
		}

		if( useSkillName || useDependsUpon ){ // doesn't matter whether one OR the other was found above
			// get the tags (might be multiple)
			if( tagName == "ModDmgVsTag" ){ // targetData must have tag named in tag.stringProperty
				List<UnitTag> tags = unitData.getTags( tagName, usingSkill );
				for( int i = 0; i < tags.Count; i++ ){ // handle each tag
					string tagNameToLookFor = tags[i].stringProperty;
					if( targetData.hasTag( tagNameToLookFor ) ){ // unit has tag
						for( int iOp = 0; iOp < tags[i].operations.Count; iOp++ ){ // has tag; apply operation
							amount = operate( tags[i].operations[iOp], amount );
						}
					}
				}
			}
			else if( tagName == "ModDmgVsWeapon" ){ // targetData must be equipped with (or naturally have) the skill named in tag.stringProperty
				List<UnitTag> tags = unitData.getTags( tagName, usingSkill );
				for( int i = 0; i < tags.Count; i++ ){ // handle each tag
					Logger.Log( " checking ModDmgVsWeapon tag " + i.ToString() + ": " + tags[i] );
					string tagNameToLookFor = tags[i].stringProperty;
					Item targetWeapon = targetData.getItemInEquipmentSlot( "Weapon Hand" );
					if( targetWeapon != null ){
						Logger.Log( " target unit is equipped with " + targetWeapon.itemName );
						if( targetWeapon.grantedSkills.Contains( tagNameToLookFor ) ){ // unit is equipped with a weapon that grants that skill
							Logger.Log( " found weapon matching " + tagNameToLookFor + " equipped to target!" );
							for( int iOp = 0; iOp < tags[i].operations.Count; iOp++ ){ // has tag; apply operation
								amount = operate( tags[i].operations[iOp], amount );
							}
						}
					}
					else { // unit has no weapon in "Weapon Hand" slot
						Logger.Log( " target unit has no equipped weapon; check if they have the skill naturally" );
						if( targetData.hasSkill( tagNameToLookFor ) ){ // unit has given skill naturally
							Logger.Log( " found skill matching " + tagNameToLookFor + " on target!" );
							for( int iOp = 0; iOp < tags[i].operations.Count; iOp++ ){ // has tag; apply operation
								amount = operate( tags[i].operations[iOp], amount );
							}
						}
					}
				}
			}
			else { // other tag, all work in a similar way (where getTags() is only passed a grabber, a key (grabber may be "")
				string grabberToPassTarget = ""; // only used for some tags
				// With no target, grabberToPassTarget stays empty and getTags searches by key
				// alone.
				if( targetData != null ){ // if a target was passed
					if( tagName == "ModDmgVsClass" ){ // if targeting a class
						grabberToPassTarget = targetData.baseClass; // grabber param to getTags() will be this class name; will search skill, skillClass, classExtra (all aligning with grabber), with a sum total being returned
					}
					else if( tagName == "ModDmgVsSpecies" ){ // if targeting a species
						grabberToPassTarget = targetData.raceAndGender[0]; // grabber param to getTags() will be this species name
					}
					else if( tagName == "ModDmgVsMoveType" ){ // if targeting a moveType
						grabberToPassTarget = targetData.defaultMoveType; // grabber param to getTags() will be this moveType name
					}
				}
				List<UnitTag> tags = unitData.getTags( tagName, usingSkill, grabberToPassTarget ); // pass target unit's species/moveType/class to grabber param, so that tags that target a particular species/etc have an effect (ignored if not applicable)
				for( int i = 0; i < tags.Count; i++ ){ // handle each tag
					for( int iOp = 0; iOp < tags[i].operations.Count; iOp++ ){ // has tag; apply operation
						amount = operate( tags[i].operations[iOp], amount ); // worry about what kind of operation at Util.operate()
					}
				}
			}
		}
		return amount;
	}
	public static int calculateFinalAccuracy( int baseAccuracy, string element, LoadedCharacter targetData ){ // similar to getSkillAccuracy
		// accepts skill's baseAccuracy and target's Dodge value to determine final accuracy
		int retval = 100;
		// Mental and Shield skip the dodge step, so they keep 100 and ignore baseAccuracy
		// entirely.
		if( element != "Mental" && element != "Shield" ){ // don't factor in dodge for these elements
			int targetDodge = 0;
			// Any disabling status sets dodge to 0 instead of reducing it.
			if( targetData.hasStatus("Slowed") || targetData.hasStatus("Blinded") || targetData.hasStatus("Immobilized") || targetData.hasStatus("Stunned") || targetData.hasStatus("Frozen") ){ // reduce target's Dodge by enough to become 0 if target is hobbled in some way
				targetDodge = 0;
			}
			else { // only collect static Dodge from unit, no status results or stat mods
				targetData.stats.TryGetValue( "Dodge", out targetDodge );
			}
			retval = baseAccuracy - targetDodge;
		}
		// The result is clamped to 0-100; e.g. 120 accuracy against 30 dodge gives 90.
		if( retval > 100 ){ // ensure it never goes above 100%
			retval = 100;
		}
		else if( retval < 0 ){ // ensure it never goes below 0%
			retval = 0;
		}
		return retval;
	}

	public static int getBaseDmg( string skillName, LoadedCharacter unitData, List<SpaceStatMod> unitSpaceStatMods ){ 
		// return Skill.baseDamage from skill, plus unit's Strength, and applying any modified integers from UnitTag
		return getBaseDmgFromData( getSkillData( skillName ), unitData, unitSpaceStatMods );
	}
	public static int getBaseDmgFromData( Attack skillData, LoadedCharacter unitData, List<SpaceStatMod> unitSpaceStatMods ){ 
		// return Skill.baseDamage from skill, plus unit's Strength, and applying any modified integers from UnitTag
		float floatToCast = 0f;
		// Missing Strength or Psy stats are read as 0 by TryGetValue.
		int strength;
		unitData.stats.TryGetValue("Strength", out strength);
		int psyStat;
		unitData.stats.TryGetValue("Psy", out psyStat);

		// factor in spaceStatMods["Strength"] and spaceStatMods["Psy"] bonus/penalty
		if( unitSpaceStatMods != null ){
			for( int i = 0; i < unitSpaceStatMods.Count; i++ ){
				if( unitSpaceStatMods[i].statName == "Strength" ){
					strength += unitSpaceStatMods[i].amount;
				}
				else if( unitSpaceStatMods[i].statName == "Psy" ){
					psyStat += unitSpaceStatMods[i].amount;
				}
			}
		}

		// Example: strengthDmgFactor 1.5 with Strength 10 and psyDmgFactor 0 gives 15.
		floatToCast += ( skillData.strengthDmgFactor * strength );
		floatToCast += ( skillData.psyDmgFactor * psyStat );

		// factor in spaceStatMods["Morale"] bonus/penalty
		// unit's morale bonus/penalty is calculated after total damage.
		int unitMorale = 0;
		unitData.stats.TryGetValue("Morale", out unitMorale);
		if( unitSpaceStatMods != null ){
			for( int i = 0; i < unitSpaceStatMods.Count; i++ ){
				if( unitSpaceStatMods[i].statName == "Morale" ){
					unitMorale += unitSpaceStatMods[i].amount;
				}
			}
		}

		// Morale above 6 gives +20%, 4 to 6 gives +10%, and -3 to 3 leaves damage unchanged.
		// Continuing the example, morale 5 gives 16.5, rounded below.
		if( unitMorale > 6 ){ // +20% for masterful
			floatToCast += ( 0.2f * floatToCast );
		}
		else if( unitMorale > 3 ){ // +10% for above-avg
			floatToCast += ( 0.1f * floatToCast );
		}
		else if( unitMorale < -6 ){ // -20% for abysmal
			floatToCast -= ( 0.2f * floatToCast );
		}
		else if( unitMorale < -3 ){ // -10% for below-avg
			floatToCast -= ( 0.1f * floatToCast );
		}

		// Mathf.Round rounds halves to the even number, so 16.5 becomes 16 here before roundToInt
		// is reached.
		floatToCast = Mathf.Round( floatToCast ); // round floatToCast to nearest whole

		int retval = roundToInt( floatToCast ); // round to nearest integer; needs to be a function because Convert.ToInt32 rounds 0.5 to the nearest even, not uphill/downhill (26.5f would convert to 26, not 27!)

		// check attacking unitData for ModSkillPower tags
		if( unitData.hasTag( "ModSkillPower" ) ){
			retval = modifyIntegerFromTag( retval, "ModSkillPower", "", skillData.dependsUpon, unitData, null );
		}
		else if( unitData.hasTag( "ModSkillPower", skillData.skillName ) ){
			retval = modifyIntegerFromTag( retval, "ModSkillPower", skillData.skillName, skillData.dependsUpon, unitData, null );
		}

		// ensure damage won't be negative; skip Shield skills, though
		if( retval < 0 && ( skillData.element != "Shield" ) ){
			retval = 0;
		}

		// done
		return retval;
	}

	public static DamageInfo cloneDamageInfo( DamageInfo dmgInfo ){ // used by PlayAnim.cs to cloneDamageInfo() from ClashAnimHandler
		// clones DamageInfo; used in ClashAnimHandler (which is concerned in cloning it so as to send one to the defender unit
		// and one to the attacker unit, so that each unit receives the correct DamageInfo, so they can take damage applied to
		// them (with the help of their DamageHandler w/ this DamageInfo), then send left over DamageInfo elsewhere (to next
		// target or to NarrationDisplay to display the results of the attack
		DamageInfo retval = new DamageInfo();
		retval.amount = dmgInfo.amount;
		retval.targetID = dmgInfo.targetID;
		retval.attackerID = dmgInfo.attackerID;
		retval.fromQueuedAttack = dmgInfo.fromQueuedAttack;
		retval.element = dmgInfo.element;
		retval.affects = dmgInfo.affects;
		// Status effects get a new list so that the attacker's and defender's copies can change
		// separately. The other reference fields, such as popups, are still shared.
		retval.statusEffects = cloneStatusEffectsList( dmgInfo.statusEffects ); // ensures it's a new instance of the object, not just a pointer to the original object
		retval.ignoreStatFXRes = dmgInfo.ignoreStatFXRes;
		retval.allowDmgPopup = dmgInfo.allowDmgPopup;
		retval.particles = dmgInfo.particles;
		retval.impactSound = dmgInfo.impactSound;
		retval.hitStaggerDir = dmgInfo.hitStaggerDir;
		retval.shakeMagnitude = dmgInfo.shakeMagnitude;
		retval.shakeDuration = dmgInfo.shakeDuration;
		retval.resolveImpactWithDamage = dmgInfo.resolveImpactWithDamage;
		retval.popups = dmgInfo.popups;
		return retval;
	}

	public static Attack convertAttackInfoToSkillData( AttackInfo attackInfo ){ // to avoid having to read Skill library every time we need to reference a Skill, this function accepts AttackInfo from a Unit.SelectedAttack object (which is based on an actual skill), creates a tmpSkill Skill object from it, calls .processData(), and returns it (used in PlayAnim.cs)
		Attack tmpSkill = new Attack( null );
		tmpSkill.skillName = attackInfo.name; // used for referencing which actual Skill (from library) is used when resolving an attack later
		tmpSkill.dependsUpon = attackInfo.dependsUpon; // used in place of keyword in tags that modify skillName (based on skill completely depending on something else; works in reverse, too, where tags reference the skill's name but it's associated with a different skill)
		tmpSkill.animName = attackInfo.animName; // plays this anim ("flurrypunch" or "kick") whenever performing this
		tmpSkill.affects = attackInfo.affects; // "enemy" always, unless skill is a group attack or a horizontal/vertical attack causing friendly fire
		tmpSkill.element = attackInfo.element;
		tmpSkill.cost = attackInfo.cost;
		tmpSkill.backstabMultiplier = attackInfo.backstabMultiplier;
		tmpSkill.sidestabMultiplier = attackInfo.sidestabMultiplier;
		tmpSkill.selfHeal = attackInfo.selfHeal;
		tmpSkill.selfFocus = attackInfo.selfFocus;
		tmpSkill.skillTags = attackInfo.skillTags; // "cast" or "melee"
		tmpSkill.afterAttack = attackInfo.afterAttack; // resolve after attack, but before applying damage -- example: kick into a shove, flip an enemy over your back
		tmpSkill.knockback = attackInfo.knockback; // 0 if none; the amt of tiles to knockback target away from attacker (also direction)
		tmpSkill.accuracyModifier = attackInfo.accuracyModifier; // base accuracy is a function of attacker's skill and weapon they are wielding, if any; this value either adds to that amount, or subtracts, or is 0, depending on the skill, with final value made non-negative at least
		tmpSkill.knockbackTiming = attackInfo.knockbackTiming; // should knockback start before impact or after impact
		tmpSkill.impactTiming = attackInfo.impactTiming; // should damage occurs before target slides knockbackTimingback, or should it be delayed
		tmpSkill.particles = attackInfo.particles;
		tmpSkill.extraData = attackInfo.extraData;
		tmpSkill.runsScripts = attackInfo.runsScripts;
		tmpSkill.statusEffects = cloneStatusEffectsList( attackInfo.statusEffects ); // ensures it's a new instance of the object, not just a pointer to the original object
		tmpSkill.stopsCounters = attackInfo.stopsCounters;

		tmpSkill.shakeMagnitude = attackInfo.shakeMagnitude;
		tmpSkill.shakeDuration = attackInfo.shakeDuration;

		// processData must run after every field is copied, since it works from the copied values.
		tmpSkill.processData(); // make sure it's processed

		return tmpSkill;
	}
	public static AttackInfo copySkillDataToAttackInfo( Attack skillData ){ // copies the relevant fields of skillData into a new AttackInfo and returns it
		AttackInfo retval = new AttackInfo( null );
		retval.name = skillData.skillName;
		retval.dependsUpon = skillData.dependsUpon; // used in place of keyword in tags that modify skillName (based on skill completely depending on something else; works in reverse, too, where tags reference the skill's name but it's associated with a different skill)
		retval.animName = skillData.animName;
		retval.affects = skillData.affects;
		retval.element = skillData.element;
		retval.cost = skillData.cost;
		retval.backstabMultiplier = skillData.backstabMultiplier;
		retval.sidestabMultiplier = skillData.sidestabMultiplier;
		retval.selfHeal = skillData.selfHeal;
		retval.selfFocus = skillData.selfFocus;
		retval.skillTags = skillData.skillTags;
		retval.afterAttack = skillData.afterAttack; // resolve after attack, but before applying damage -- example: kick into a shove, flip an enemy over your back
		retval.knockback = skillData.knockback;
		retval.accuracyModifier = skillData.accuracyModifier;
		retval.knockbackTiming = skillData.knockbackTiming; // should knockback start before impact or after impact
		retval.impactTiming = skillData.impactTiming; // should damage occurs before target slides knockbackTimingback, or should it be delayed
		retval.particles = skillData.particles;
		retval.extraData = skillData.extraData;
		retval.runsScripts = skillData.runsScripts;
		retval.statusEffects = cloneStatusEffectsList( skillData.statusEffects ); // ensures it's a new instance of the object, not just a pointer to the original object
		retval.stopsCounters = skillData.stopsCounters;
		retval.shakeMagnitude = skillData.shakeMagnitude;
		retval.shakeDuration = skillData.shakeDuration;
		// canDegradeWeapon keeps AttackInfo's default unless neither damage factor is positive.
		if( skillData.strengthDmgFactor <= 0f && skillData.psyDmgFactor <= 0f ){ // skill can't degrade weapon, it's an unarmed weapon or meant to cause knockback or other effect only
			retval.canDegradeWeapon = false;
		}
		return retval;
	}
}
