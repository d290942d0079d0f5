using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour
{
    public UIManager uIManager;

    public GameObject playerDeathEffect;

    void OnTriggerEnter(Collider other)
    {
        // Any trigger contact counts as a death.
        uIManager.PlayerDie();
        // The coroutine is started before deactivation, because a coroutine on an inactive object
        // cannot be started.
        StartCoroutine(PlayDeathEffect());
        gameObject.SetActive(false);
    }
    IEnumerator PlayDeathEffect()
    {
        playerDeathEffect.SetActive(true);
        yield return new WaitForSeconds(1);
        playerDeathEffect.SetActive(false);
    }

    void OnEnable()
    {
        // A fresh enumerator is passed here, so this call does not stop the coroutine already
        // running; the effect is hidden directly instead.
        StopCoroutine(PlayDeathEffect());
        playerDeathEffect.SetActive(false);
    }
}
