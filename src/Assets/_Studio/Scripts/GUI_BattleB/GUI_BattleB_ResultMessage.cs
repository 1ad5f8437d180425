/*
 * Shows a list of messages in one label, one at a time, typing each out. Setting Texts restarts
 * from the first message, and each Next call stops any typing still running before it starts the
 * following message.
 */
using UnityEngine;
using System.Collections;

public partial class GUI_BattleB_ResultMessage : MonoBehaviour
{
    [SerializeField]
    private UILabel UIMessage_Label;

    private string[] _Texts;
    private int _TextCount;
    private Coroutine _NextCoroutine;
    public string[] Texts
    {
        get { return _Texts; }
        set{ _Texts = value; _TextCount = 0; Next(); }
    }
    
    public void Next()
    {
        if(_TextCount < Texts.Length)
        {
            if(_NextCoroutine != null) StopCoroutine(_NextCoroutine);
            _NextCoroutine = StartCoroutine(NextCoroutine());
        }
    }
    
    private IEnumerator NextCoroutine()
    {
        string text = Texts[_TextCount++];
        int count = 0;
        // The loop runs to the full length, so the last pass shows the whole text. It starts at an
        // empty label and adds one character every 0.02 seconds.
        while(count <= text.Length)
        {
            UIMessage_Label.text = text.Substring(0, count++);
            yield return new WaitForSeconds(0.02f);
        }
    }
}
