using UnityEngine;

/// <summary>
/// Holds no logic; the sky image is built by SkyGradientTexture.
/// </summary>
public class SkyGradient : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
