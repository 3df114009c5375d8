/*
 * One answer option in a quiz. It shows its answer text and, when pressed, tints its sprite in
 * trueColor or falseColor by comparing with the parent question's trueAnswer. It then passes the
 * text to testAnswer and turns white again on release.
 */
using TMPro;
using UnityEngine;

public class answer : MonoBehaviour
{
    public TextMeshPro txt;
    public string answerTxt;
    public Color trueColor;
    public Color falseColor;
    private SpriteRenderer img;
    private question ques;
    // Start is called before the first frame update
    void Start()
    {
        if (img == null)
        {
            img = GetComponent<SpriteRenderer>();
        }

        if (txt != null)
        {
            txt.text = answerTxt;
        }

        // The parent must carry a question component, because OnMouseDown uses ques without a null
        // check.
        ques = transform.parent.gameObject.GetComponent<question>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnMouseDown()
    {
        if (img != null)
        {
            if (ques.trueAnswer == answerTxt)
            {
                img.color = trueColor;
            }

            else
            {
                img.color = falseColor;
            }
        }

        // The answer is reported even when there is no sprite to tint.
        ques.testAnswer(answerTxt);
    }

    private void OnMouseUp()
    {
        if (img != null)
        {
            img.color = Color.white;
        }
    }
}
