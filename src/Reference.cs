/*
 * Holds the reference data as a tree of Topic objects, along with the navigation trail through it.
 * Top-level topics are added with addTopLevelTopic. Subtopics are attached under a parent found by
 * name through getTopicByName. Both kinds pass through formatTopic, which turns bracket markup
 * into TextMeshPro rich-text tags. Navigation pushes each clicked topic onto topicTrail and pops
 * it on back; the last trail entry is the current topic, or null at the root.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class Reference
{

    /// <summary>
    /// Top-level topics in insertion order; getTopicByName scans this list from the end.
    /// </summary>
    public List<Topic> topics = new List<Topic>();

    /// <summary>
    /// Stack of entered topics with the root level first; an empty trail means the top-level list
    /// is showing.
    /// </summary>
    public List<Topic> topicTrail = new List<Topic>();

    /// <summary>
    /// Returns the last trail entry, or null when the trail is empty and finalIndex is -1.
    /// </summary>
    public Topic getCurrTopic()
    {
        Topic currTopicobj = null;
        int trailLength = topicTrail.Count;
        int finalIndex = trailLength - 1;
        if (finalIndex >= 0)
        {
            currTopicobj = topicTrail[finalIndex];
        }
        return currTopicobj;
    }

    public void clickedTopic(Topic topic)
    {
        // A null topic is only logged, so this method pushes only non-null topics onto the trail.
        if (topic != null)
        {
            Logger.Log("running clickedTopic() in Reference; topic = " + topic.topicName);
            topicTrail.Add(topic);
        }
        else
        {
            Logger.Log("running clickedTopic() in Reference; topic = null");
        }
    }

    /// <summary>
    /// Pops the current topic; on an empty trail it does nothing and the view stays at the root.
    /// </summary>
    public void clickedBack()
    {
        if (topicTrail.Count > 0)
        {
            topicTrail.RemoveAt(topicTrail.Count - 1);
        }
    }

    /// <summary>
    /// Matches the exact name, first among top-level topics and only then among their direct
    /// subtopics, searching each from the last added back. Deeper descendants are not searched, and
    /// null is returned and logged when nothing matches.
    /// </summary>
    public Topic getTopicByName(string topicName)
    {
        bool foundTopic = false;

        Topic topic = null;

        //Note: currently it checks most recent topics first, so that if you have two topics with the same name in different categories, the most recently added one will be used
        for (int i = (topics.Count - 1); i >= 0; i--)
        {
            if (topics[i].topicName == topicName)
            {
                foundTopic = true;
                topic = topics[i];
                break;
            }
        }

        if (foundTopic == false)
        {
            //look through subtopics
            for (int i = (topics.Count - 1); i >= 0 && !foundTopic; i--)
            {
                for (int j = (topics[i].subTopics.Count - 1); j >= 0; j--)
                {
                    if (topics[i].subTopics[j].topicName == topicName)
                    {
                        foundTopic = true;
                        topic = topics[i].subTopics[j];
                        break;
                    }
                }
            }
        }

        if (!foundTopic)
        {
            Logger.Log("Could not find topic " + topicName + " by name in Reference!");
        }

        return topic;
    }

    public void addTopLevelTopic(Topic topic)
    {
        // The topic is formatted before it is stored, so the list holds already-tagged text.
        topic = formatTopic(topic);
        topics.Add(topic);
    }
    public void addSubTopic(Topic subTopic, string topicName)
    {
        Topic topic = getTopicByName(topicName);
        if (topic != null)
        {
            // parentTopic must be set before formatTopic, because formatTopic reads getParentName
            // to decide on the TextSprite suffix. When no topic matches topicName, the subtopic is
            // dropped.
            subTopic.parentTopic = topic;
            subTopic = formatTopic(subTopic);
            topic.addSubtopic(subTopic, topic);
        }
    }

    /// <summary>
    /// Rewrites the topic in place and returns the same object. Each bracket tag pair in the
    /// description becomes a TextMeshPro tag, unless the topic's name is exactly that tag. In that
    /// case the description keeps its literal tags and the name itself is wrapped, so a topic named
    /// "[b]" is shown as "&lt;b&gt;[b]&lt;/b&gt;". Nothing changes when the description is null.
    /// </summary>
    private Topic formatTopic(Topic topic)
    {
        if (topic.topicDescription != null)
        {
            if (topic.topicName != "[b]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[b]", "<b>");
                topic.topicDescription = topic.topicDescription.Replace("[/b]", "</b>");
            }
            else
            {
                topic.topicName = "<b>" + topic.topicName + "</b>";
            }

            if (topic.topicName != "[i]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[i]", "<i>");
                topic.topicDescription = topic.topicDescription.Replace("[/i]", "</i>");
            }
            else
            {
                topic.topicName = "<i>" + topic.topicName + "</i>";
            }

            if (topic.topicName != "[u]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[u]", "<u>");
                topic.topicDescription = topic.topicDescription.Replace("[/u]", "</u>");
            }
            else
            {
                topic.topicName = "<u>" + topic.topicName + "</u>";
            }

            if (topic.topicName != "[s]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[s]", "<s>");
                topic.topicDescription = topic.topicDescription.Replace("[/s]", "</s>");
            }
            else
            {
                topic.topicName = "<s>" + topic.topicName + "</s>";
            }

            // The colour words become hex colour tags, and all three share the closing </color>
            // tag.
            if (topic.topicName != "[red]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[red]", "<#550000>");
                topic.topicDescription = topic.topicDescription.Replace("[/red]", "</color>");
            }
            else
            {
                topic.topicName = "<#550000>" + topic.topicName + "</color>";
            }

            if (topic.topicName != "[green]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[green]", "<#005500>");
                topic.topicDescription = topic.topicDescription.Replace("[/green]", "</color>");
            }
            else
            {
                topic.topicName = "<#005500>" + topic.topicName + "</color>";
            }

            if (topic.topicName != "[blue]")
            {
                topic.topicDescription = topic.topicDescription.Replace("[blue]", "<#000055>");
                topic.topicDescription = topic.topicDescription.Replace("[/blue]", "</color>");
            }
            else
            {
                topic.topicName = "<#000055>" + topic.topicName + "</color>";
            }

            // Subtopics of the TextSprite category get a sprite tag carrying their own name, so
            // "Heart" becomes "Heart <sprite name="Heart">". Top-level topics have no parent at
            // this point, so they never get the suffix.
            if (topic.getParentName() == "TextSprite")
            {
                topic.topicName = topic.topicName + " <sprite name=\"" + topic.topicName + "\">";
            }
        }

        return topic;
    }


}

/// <summary>
/// A reference node holding a name, description and parameter text, with a link to its parent and a
/// list of children.
/// </summary>
public class Topic
{

    public string topicName;
    public string topicDescription;
    public string topicParameters;
    public Topic parentTopic;
    public List<Topic> subTopics = new List<Topic>();

    public Topic(string newName = "", string newDesc = "", string newParams = "")
    {
        topicName = newName;
        topicDescription = newDesc;
        topicParameters = newParams;
    }

    /// <summary>
    /// Only appends the child; the caller is the one that sets subTopic.parentTopic.
    /// </summary>
    public void addSubtopic(Topic subTopic, Topic newParentTopic = null)
    {
        subTopics.Add(subTopic);
    }

    /// <summary>
    /// Returns the parent's name, or an empty string when there is no parent or the parent's name
    /// is null.
    /// </summary>
    public string getParentName()
    {
        string parentName = "";
        if (parentTopic != null)
        {
            if (parentTopic.topicName != null)
            {
                parentName = parentTopic.topicName;
            }
        }
        return parentName;
    }

}
