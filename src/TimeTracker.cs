using UnityEngine;
using UnityEngine.UI;

public class TimeTracker : MonoBehaviour
{
    private Text timerText;
    public float lifeTime;

    // Use this for initialization
    void Start()
    {
        if (!PlayerPrefs.HasKey("lifeTime"))
        {
            // Seeds the key so the read below always finds a stored value.
            PlayerPrefs.SetFloat("lifeTime", 0f);
        }
        lifeTime = PlayerPrefs.GetFloat("lifeTime");
        // Requires a Text on the same object; GetComponent returns null otherwise.
        timerText = GetComponent<Text>();
        PlayerPrefs.SetInt("testNull", 9);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
