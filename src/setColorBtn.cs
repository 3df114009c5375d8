using UnityEngine;
using UnityEngine.UI;

public class setColorBtn : MonoBehaviour
{
    public GameObject btns;
    private Sprite[] pics;
    // Start is called before the first frame update
    void Awake()
    {
        // One button per sprite in Resources/UI/colors, in the order LoadAll returns them.
        pics = Resources.LoadAll<Sprite>("UI/colors");
        for (int i = 0; i < pics.Length; i++)
        {
            GameObject currentBtn = Instantiate(btns);
            currentBtn.name = btns.name + " " + i;
            // SetParent keeps the world position by default.
            currentBtn.transform.SetParent(transform);
            currentBtn.transform.GetChild(0).GetComponent<Image>().sprite = pics[i];
        }

        // The template is hidden only after cloning, so the clones stay active.
        btns.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
