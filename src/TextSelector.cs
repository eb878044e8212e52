/*
 * Sets the text once at Start from the system language: the Japanese string for Japanese, and the
 * English string for every other language.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextSelector : MonoBehaviour
{
    [Header("> 日本語")]
    [SerializeField]
    string jaText;
    [Header("> English")]
    [SerializeField]
    string enText;

    // Start is called before the first frame update
    void Start()
    {
        var l = Application.systemLanguage;

        var tmp = this.GetComponent<TextMeshProUGUI>();

        tmp.text = (l == SystemLanguage.Japanese) ? jaText : enText;
    }
}
