/*
 * Periodically shows a skippable video ad through AdsController, re-reading the interval each
 * cycle with a 10-second floor, and removes itself once that interval turns negative.
 */
using UnityEngine;

public class Ader : MonoBehaviour {
	float timer=0;

	public bool anotherMode=false;
	int counter = 0;
	public float adTime=30;

	void Start() {
		if(AdsController.Instance().aderTime>0) {
			adTime = AdsController.Instance().aderTime;
		}
		if(adTime<10) {
			adTime=10;
		}
		timer = adTime;
	}
	
	// Update is called once per frame
	void Update () {
		if(timer<=0) {
			if(AdsController.Instance().aderTime<0) {
				Destroy(this);
				return;
			}
			if(AdsController.Instance().aderTime>0) {
				adTime = AdsController.Instance().aderTime;
				if(adTime<10) {
					adTime=10;
				}
			}
			if(anotherMode) {
				// In the alternate mode, every fourth attempt (counter 0, 4, 8, counting from the
				// first) uses the unskippable video instead.
				if(counter%4==0) {
					AdsController.Instance().TryToShowVideoBanner();		
				}else {
					AdsController.Instance().TryToShowVideoBannerSkippable();
				}
				counter++;
			}else {
				AdsController.Instance().TryToShowVideoBannerSkippable();
			}

			timer = adTime;
		}else {
			timer-=Time.deltaTime;
		}
	}
}
