/*
 * Plays a random spider animation every 20 to 40 seconds. After the delay, one of five spider
 * objects is activated and its Animation played. Ten seconds later all five are hidden and
 * stopped, a new delay is drawn and the timer restarts.
 */
using UnityEngine;

public class SpiderBehaviour : MonoBehaviour {
    public GameObject Spider_Book;
    public GameObject Spider_Peak;
    public GameObject Spider_Run;
    public GameObject Spider_Book_Right;
    public GameObject Spider_Peak_Right;

    private float timer = 0;
    public float randomDelay;
    private int randomEvent;

    // Use this for initialization
    void Start ()
    {
        randomDelay = Random.Range(20f, 40f);
    }
	
	// Update is called once per frame
	void Update ()
    {
        timer += Time.deltaTime;

        // The one-second window together with allowGetRandom makes the pick happen once per cycle,
        // even though Update runs every frame.
        if (timer >= randomDelay && timer <= randomDelay + 1 && allowGetRandom == true)
        {
            // Integer Range excludes the max, giving 0..8. The four book and peak spiders each get
            // two values (2 in 9), and the running spider gets one (1 in 9).
            randomEvent = Random.Range(0, 9);

            if (randomEvent == 0 || randomEvent == 1)
            {
                Spider_Book.SetActive(true);
                Spider_Book.transform.GetComponent<Animation>().Play();
            }

            if (randomEvent == 2 || randomEvent == 3)
            {
                Spider_Peak.SetActive(true);
                Spider_Peak.transform.GetComponent<Animation>().Play();
            }

            if (randomEvent == 4 || randomEvent == 5)
            {
                Spider_Book_Right.SetActive(true);
                Spider_Book_Right.transform.GetComponent<Animation>().Play();
            }

            if (randomEvent == 6 || randomEvent == 7)
            {
                Spider_Peak_Right.SetActive(true);
                Spider_Peak_Right.transform.GetComponent<Animation>().Play();
            }

            if (randomEvent == 8)
            {
                Spider_Run.SetActive(true);
                Spider_Run.transform.GetComponent<Animation>().Play();
            }

            allowGetRandom = false;
        }


        // Hiding and stopping all five, even those not shown, puts every spider back to a known
        // state before the next cycle.
        if (timer >= randomDelay + 10 && timer <= randomDelay + 11)
        {
            Spider_Book.SetActive(false);
            Spider_Peak.SetActive(false);
            Spider_Book_Right.SetActive(false);
            Spider_Peak_Right.SetActive(false);
            Spider_Run.SetActive(false);

            Spider_Book.transform.GetComponent<Animation>().Stop();
            Spider_Peak.transform.GetComponent<Animation>().Stop();
            Spider_Run.transform.GetComponent<Animation>().Stop();
            Spider_Book_Right.transform.GetComponent<Animation>().Stop();
            Spider_Peak_Right.transform.GetComponent<Animation>().Stop();
            randomDelay = Random.Range(20f, 40f);
            timer = 0;
            allowGetRandom = true;
        }
    }
    bool allowGetRandom = true;
}
