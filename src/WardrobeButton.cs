using UnityEngine;
using UnityEngine.UI;

public class WardrobeButton : MonoBehaviour
{
    /// <summary>
    /// Item number, set per button in the Inspector.
    /// </summary>
    public int id;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
