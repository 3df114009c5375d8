using UnityEngine;

/// <summary>
/// SoundsFX[0] is the correct-answer sound and SoundsFX[1] the wrong-answer sound. Both must be
/// set.
/// </summary>
[RequireComponent(typeof(AudioSource))]

public class question : MonoBehaviour
{
    //This string is for know true answer
    public string trueAnswer;

    public AudioClip[] SoundsFX;
    private ManageAR _manage;
    private AudioSource snd;

    public string TrueAnswer { get; internal set; }

    // Start is called before the first frame update
    void Start()

    {
        //read script from magnager gameobject for can running coroutine
        _manage = GameObject.Find("Manager").GetComponent<ManageAR>();
        snd = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()

    {

    }

    ////This function is for check user answer
    public void testAnswer(string answer)

    {
        // Plain string equality, so the comparison is case- and whitespace-sensitive against the
        // trueAnswer field.
        if (answer == trueAnswer)
        {
            snd.PlayOneShot(SoundsFX[0]);
            //run OpanClose coroutine for open touch canvas and close true||false canavas
            _manage.RunCoroutine(true);
        }

        else
        {
            snd.PlayOneShot(SoundsFX[1]);
            //run OpanClose coroutine for open touch canvas and close true||false canavas
            _manage.RunCoroutine(false);
        }
    }
}
