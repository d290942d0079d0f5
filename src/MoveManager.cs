/*
 * Drives the run each frame. It moves the player forward while accelerating toward a speed cap,
 * and turns the obstacle parent around its z axis from one-finger drags. The stop flag, set by
 * other scripts, freezes both. Sensitivity is kept in PlayerPrefs and mirrored on a 0–1 scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveManager : MonoBehaviour
{
    [Header("Player Manager")]
    public GameObject player;
    public float maxSpeed;
    public float acceleration;
    public float speed;
    
    [Header("Obstacles")]
    public GameObject obstacles;
    public float sensitivity;

    [Header("Obstacles")]
    public Scrollbar scrollbar; 
    public Text Sensitivity;

    public bool stop;
    void Start()
    {
        sensitivity = PlayerPrefs.GetFloat("sensitivity", 50);
        // The stored 0–100 value maps to the 0–1 scrollbar, so the default 50 shows as 0.5.
        scrollbar.value = sensitivity / 100;  
        Sensitivity.text = "" + (int)sensitivity;
    }

    void Update()
    {
        if (stop) return;
        player.transform.Translate(Vector3.forward * speed * Time.deltaTime);
        if (speed < maxSpeed)
        {
            speed = speed + acceleration * Time.deltaTime;
        }

        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                float rotation = Input.GetAxis("Mouse X") * sensitivity * Time.deltaTime;
                obstacles.transform.Rotate(0, 0, -rotation);
            }
        }
    }
    public void ValueChangeCheck()
    {
        sensitivity = scrollbar.value * 100;
        Sensitivity.text = "" + (int)sensitivity;
        PlayerPrefs.SetFloat("sensitivity", sensitivity);
    }
}
