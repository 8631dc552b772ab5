/*
 * A single topic button on the reference screen. passData shows a topic's name, and a click hands
 * that topic back to ReferenceScreenScript. show and hide switch its visibility and input through
 * the canvas group.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RefTopicScript : MonoBehaviour
{

    public ReferenceScreenScript referenceScreenScript;

    public CanvasGroup cg;
    public TextMeshProUGUI textField;

    private Topic topic;
    
    public void passData(Topic _topic)
    {
        topic = _topic;
        textField.text = topic.topicName;
    }

    public void clickedTopic()
    {
        referenceScreenScript.clickedTopic(topic);
    }

    public void overTopic()
    {
    }

    public void offTopic()
    {
    }

    public void show()
    {
        cg.alpha = 1f;
        cg.interactable = true;
        cg.blocksRaycasts = true;
    }

    public void hide()
    {
        cg.alpha = 0f;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }
}
