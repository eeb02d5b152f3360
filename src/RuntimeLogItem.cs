/*
 * Shows one entry of a log list: Populate sets the message and stack texts and shows the entry,
 * and clicked toggles the stack text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuntimeLogItem : MonoBehaviour
{
    public Text log;
    
    public Text stack;
    
    public void Populate(string logText, string stackText)
    {
        log.text = logText;
        stack.text = stackText;
        gameObject.SetActive(true);
    }
    
    public void clicked()
    {
        if(stack.gameObject.activeSelf)
        {
            stack.gameObject.SetActive(false);
        }
        else
        {
             stack.gameObject.SetActive(true);   
        }
    }
}
