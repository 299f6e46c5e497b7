/*
 * Sets the text of a TextMeshPro component on the assigned TextObject, and Maze uses it to show
 * step counts.
 */
using UnityEngine;

public class TextCounter : MonoBehaviour
{
    public GameObject TextObject;
    
    public void SetText(string s)
    {
        // TextObject must carry a TextMeshPro component.
        TextObject.GetComponent<TMPro.TextMeshPro>().text = s;
    }
}
