using UnityEngine;

/// <summary>
/// Put on each particle renderer a PrefabLink brings in: on graphics chips the game is not
/// optimized for, the particles are not drawn.
/// </summary>
public class ParticleSystemOptimizer : MonoBehaviour
{
    void Start()
    {
        if (GpuInfo.UnsupportedModel())
        {
            GetComponent<ParticleSystemRenderer>().enabled = false;
        }
    }
}
