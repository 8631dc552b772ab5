/*
 * Defines the XmlSerializer schema for an item catalogue. ItemClassesXML maps an ItemClasses root
 * whose Consumable, Weapon, Armor, Orbs and Misc elements each wrap a list of Item elements, and
 * ItemXML maps each item's XML attributes onto fields. The lists are created up front, so a
 * missing category reads back as an empty list. CampaignXMLTemplates has no members.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



public class CampaignXMLTemplates
{

}

[XmlRoot("ItemClasses")]
public class ItemClassesXML
{
    [XmlArray("Consumable"), XmlArrayItem("Item")]
    public List<ItemXML> itemsConsumable = new List<ItemXML>();
    [XmlArray("Weapon"), XmlArrayItem("Item")]
    public List<ItemXML> itemsWeapon = new List<ItemXML>();
    [XmlArray("Armor"), XmlArrayItem("Item")]
    public List<ItemXML> itemsArmor = new List<ItemXML>();
    [XmlArray("Orbs"), XmlArrayItem("Item")]
    public List<ItemXML> itemsOrbs = new List<ItemXML>();
    [XmlArray("Misc"), XmlArrayItem("Item")]
    public List<ItemXML> itemsMisc = new List<ItemXML>();
}

public class ItemXML
{
    [XmlAttribute("name")]
    public string itemName;
    [XmlAttribute("useableWith")]
    public string useableWith;
    [XmlAttribute("addsStatus")]
    public string grantedStatus;
    [XmlAttribute("endsStatus")]
    public string removedStatus;
    [XmlAttribute("consumedAfter")]
    public string usesRemaining;

    /// <summary>
    /// These three are ints. An absent attribute leaves 0, while a present non-integer value makes
    /// XmlSerializer throw during deserialization.
    /// </summary>
    [XmlAttribute("maxUses")]
    public int maxUses;
    [XmlAttribute("itemValue")]
    public int value;
    [XmlAttribute("commonality")]
    public int commonality;


    [XmlAttribute("addsTags")]
    public string grantedTags;
    [XmlAttribute("grantsSkills")]
    public string grantedSkills;
    [XmlAttribute("runsScripts")]
    public string runsScripts;
    [XmlAttribute("masteriesReq")]
    public string masteriesReq;

    [XmlAttribute("image")]
    public string image;
    [XmlAttribute("description")]
    public string description;

    //To parse:
    [XmlAttribute("expPlus")]
    public string grantsExperienceStr;
    [XmlAttribute("statPlus")]
    public string statModifiersStr;
}
