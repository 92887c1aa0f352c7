/*
 * Switches the character between a land mode and a fly mode by swapping the animator controller,
 * enabling one set of movement scripts while disabling the other, showing the matching camera and
 * changing the collider's physics material. Fly flips a toggle, Hook forces fly mode before
 * shooting the hook, and Land forces land mode; all three go through the two switch methods, which
 * return early when that mode is already active. Start must run before any switch, because it
 * caches the Rigidbody and CapsuleCollider that those methods use.
 */
using UnityEngine;

public class Switcher : MonoBehaviour {
    public Animator anim;
    public RuntimeAnimatorController landController;
    public RuntimeAnimatorController flyController;
    public ThirdPersonUserControl tpuc;
    public ThirdPersonCharacter tpc;
    public DriveVehicle dv;
    public PlayerControl pc;
    public ClimbingHookController hook;
    public GameObject landCamera;
    public GameObject flyCamera;
    bool fly = false;
    /// <summary>
    /// Active mode: 0 is land and 1 is fly. It is kept apart from the fly toggle, so Hook and Land
    /// can change mode without flipping that toggle.
    /// </summary>
    int currController;
    Rigidbody rb;
    CapsuleCollider cc;

    public PhysicMaterial landMat;
    public PhysicMaterial flyMat;

	// Use this for initialization
	void Start () {
        fly = false;
        anim.runtimeAnimatorController = landController;
        tpuc.enabled = true;
        tpc.enabled = true;
        dv.enabled = true;
        pc.enabled = false;
        landCamera.SetActive(true);
        flyCamera.SetActive(false);
        currController = 0;

        rb = GetComponent<Rigidbody>();
        cc = GetComponent<CapsuleCollider>();
    }

    void SwitchToLandMode() {
        Debug.Log("Switch to controller 0");
        if (currController == 0) {
            return;
        }
        anim.runtimeAnimatorController = landController;
        tpuc.enabled = true;
        tpc.enabled = true;
        dv.enabled = true;
        pc.enabled = false;
        landCamera.SetActive(true);
        flyCamera.SetActive(false);
        // Restores the land friction material; it is swapped for flyMat when entering fly mode.
        cc.sharedMaterial = landMat;
        
        // Places the land camera where the fly camera was, so the view does not jump when the mode
        // changes.
        landCamera.transform.position = flyCamera.transform.position;
        landCamera.transform.rotation = flyCamera.transform.rotation;
        currController = 0 ;
    }

    void SwitchToFlyMode() {
        Debug.Log("Switch to controller 1");
        if (currController == 1) {
            return;
        }
        anim.runtimeAnimatorController = flyController;
        anim.applyRootMotion = true;
        tpuc.enabled = false;
        tpc.enabled = false;
        dv.enabled = false;
        pc.enabled = true;
        landCamera.SetActive(false);
        flyCamera.SetActive(true);
        // Freezing rotation stops physics from tipping the body while PlayerControl moves it in
        // flight.
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        cc.sharedMaterial = flyMat;
        flyCamera.transform.position = landCamera.transform.position;
        flyCamera.transform.rotation = landCamera.transform.rotation;
        currController = 1;
    }

    public void Fly() {
        fly = !fly;
        if (fly) {
            SwitchToFlyMode();
        } else {
            SwitchToLandMode();
        }
        // Runs on every toggle, including when the switch method returned early.
        pc.Fly(fly);
    }

    /// <summary>
    /// Hook leaves the fly toggle unchanged. After a Hook from land mode, fly is still false, so
    /// the next Fly call sets it to true, finds mode 1 already active, and only calls pc.Fly(true).
    /// </summary>
    public void Hook() {
        if (currController != 1) {
            SwitchToFlyMode();
        }
        hook.Shoot();
    }

    public void Land() {
        fly = false;
        SwitchToLandMode();
    }
}
