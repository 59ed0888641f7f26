/*
 * Keeps a timed wait flag: Wait sets it along with an end time, and Update clears it once
 * Time.fixedTime passes that time.
 */
using UnityEngine;

public class ZDirect : MonoBehaviour {
    public SWait wait;

    void Start () {
		
	}
	
	void Update () {
        if (Time.fixedTime > wait.endtime) {
            wait.status = false;
        }
    }

    public void clearStatus() {
        wait.status=false;
    }
    public void clearWaiting() {
        wait.status = false;
    }
    public void Wait(float time) {
        wait.status=true;
        wait.endtime = Time.fixedTime + time;
    }
    public bool IsWait() {
        return wait.status;
    }
}
