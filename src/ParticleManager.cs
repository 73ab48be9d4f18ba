using UnityEngine;

/// <summary>
/// Plays the effects in Resources/Effects: a copy is put under the parent and removed once played.
/// </summary>
public class ParticleManager : Singleton<ParticleManager>
{
    private const float EFFECT_TIME = 1f;

    public void PlayEffect(string name, Transform parent, float x, float y, float z)
    {
        GameObject effect = Object.Instantiate(Resources.Load<GameObject>("Effects/" + name), parent);
        effect.transform.localPosition = new Vector3(x, y, z);
        GameUtils.Delay(EFFECT_TIME, () => {
            Object.Destroy(effect);
        });
    }
}
