using UnityEngine;

/// <summary>
/// Destroys its GameObject as soon as it wakes.
/// </summary>
public class DontSave : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
