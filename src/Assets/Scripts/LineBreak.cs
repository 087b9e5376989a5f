/*
 * Shows a labelled line that can be hidden. Hide slides the text left and the line right for half
 * a second, then restores their local positions and deactivates the object, and OnEnable makes
 * both visible again for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineBreak : MonoBehaviour
{

    public GameObject textObj;
    public TextMesh textmesh;
    public GameObject lineObj;
    Vector3 originalText, originalline;
    [HideInInspector]
    public bool isHiding;

    // Use this for initialization
    void Awake()
    {
        originalText = textObj.transform.localPosition;
        originalline = lineObj.transform.localPosition;
    }

    public void SetText(string str)
    {
        textmesh.text = str;
    }

    void OnEnable()
    {
        isHiding = false;
        textObj.gameObject.SetActive(true);
        lineObj.gameObject.SetActive(true);
    }

    void OnTriggerEnter(Collider col)
    {
        // Only a collider named exactly Ball sets the flag; the trigger does not start the hide
        // itself.
        if (col.gameObject.name == "Ball" && !isHiding)
        {
            isHiding = true;
        }
    }

    public void Hide()
    {
        StartCoroutine(HideIE());
    }

    IEnumerator HideIE(float time = .5f)
    {
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            // Each moves 100 world units per second, in opposite directions.
            textObj.transform.position += Vector3.left * Time.deltaTime * 100;
            lineObj.transform.position += Vector3.right * Time.deltaTime * 100;
            yield return null;
        }
        textObj.transform.localPosition = originalText;
        lineObj.transform.localPosition = originalline;
        gameObject.SetActive(false);
    }
}
