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
        // The coroutine runs on the UI manager, because deactivating this object would stop it.
        uIManager.StartCoroutine(PlayDeathEffect());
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
