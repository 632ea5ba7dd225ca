/*
 * Runs one vehicle's part of a loading sequence. Each frame it casts a ray down from the vehicle,
 * and when the ray hits a named parking collider it snaps the vehicle onto it, freezes its
 * rigidbody and stores an animationStates value. A tap on the start button passes that state to
 * AnimationTruckOneStart, whose coroutines move dirt or barrels, hand control to another vehicle
 * by SendMessage to the GamePlay object, or end the level. The Parking collider instead drives a
 * shrinking bar in OnGUI that ends the level when it empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Detection : MonoBehaviour
{

    int layerMask = 8;
    /// <summary>
    /// Selects how Update treats the start button. Truck1 needs animationStateCheck true and then
    /// clears it. Truck2 needs it false and then sets it.
    /// </summary>
    public enum enMenuScreen
    {
        Truck1,
        Truck2,
    }


    public enMenuScreen emscreen;
    public bool startDetection;
    /// <summary>
    /// start is reset to Time.time whenever detection stops, but the time-out itself is measured by
    /// rect1.width.
    /// </summary>
    public float start, speed = 0.1f;
    Texture2D loading1, loading2;
    /// <summary>
    /// This is the filled part of the parking bar. Its width starts at Utils.getX(116), OnGUI
    /// shrinks it, and Update refills it whenever the vehicle leaves Parking.
    /// </summary>
    Rect rect1;
    GameObject cameraMain;
    bool cameraCheck;


    public Transform changeTruck;
    public Transform truck1;
    public Transform cameraTarget;
    public Transform truck1Aram;
    public Transform diggerArm;
    public Transform diggerDirt;
    public Animation anim;
    public Transform dirtParticles;
    BarrelScript barrelScript = new BarrelScript();
    /// <summary>
    /// Each flag becomes true once the vehicle has been snapped to that spot, and a spot's handler
    /// acts only while its flag is false. Reaching the paired spot clears the flag, so the cycle
    /// can run again for a second load.
    /// </summary>
    public bool parking3Check, parking2Check, parking2bCheck, parking3bCheck;
    GamePlayScript gamePlayScript;
    CarController carController;

    public GameObject barrelPrefab;
    /// <summary>
    /// Enables the Parking time-out in Update. It is set on the next vehicle's Detection when
    /// control is handed to that vehicle.
    /// </summary>
    public bool pking;

    public GameObject carrierTruck;
    public GameObject truck1itSelf;
    public Transform tankbBodyCollider;
    public Transform tankbLoadDirt;
    public Transform tankbLoader;
    public Camera UpperCamera;
    public GameObject buttonAnimationStart;
    public GameObject buttonCamChange;

    public Sprite buttonAni, buttonAni2;
    public Sprite buttonCam2;

    /// <summary>
    /// Chooses the step for AnimationTruckOneStart: 1 lifts the arm at Parking2, 2 starts the
    /// digger at Parking2b, 3 unloads at Parking3, 4 dumps dirt at Parking3b.
    /// </summary>
    public int animationStates;
    public bool animationStateCheck;

    public Transform innerCam;

    /// <summary>
    /// Counts completed loads while pickTwoTime is set. It is 0 on the first pass and 1 on the
    /// second, and the value 1 selects the hand-over branches.
    /// </summary>
    public int pickCounter;
    public Transform barrel_in2Obj;
    public Transform barrel;

    public Transform dirtPileCollider;


    public bool pickOneTime, pickTwoTime, pickThreeTime, beforeParkingCollision;


    AudioClip mudLift, mudDrop, barrelLift, barrelDown, parkingStarted;
    public AudioSource audioSource, asource;


    GameObject arrowSprite;
    public bool isCars;

    GUISkin guiSkinForLable;
    /// <summary>
    /// While pickTwoTime is also set, this shows the "Press Arrow Key to Stop" label in OnGUI.
    /// </summary>
    bool guiCheck;

    public Transform switchCameraButton;
    public GameObject gearLevel;

    public GameObject textHelp1, textHelp2, textHelp3;

    public GameObject truckb;

    /// <summary>
    /// Holds the last downward raycast, which Update, VehicleA and VehicleB all read within the
    /// same frame.
    /// </summary>
    RaycastHit hit;

    GamePlayScript gplayScript;

    public Transform from;
    public Transform to;
    public GameObject camm;
    /// <summary>
    /// Keeps GameCom from showing the interstitial more than once on this component.
    /// </summary>
    bool called;

    /// <summary>
    /// Finds objects by tag or scene path before any Start runs. Start reads the current sprite of
    /// buttonAnimationStart, so it must be resolved here.
    /// </summary>
    private void Awake()
    {
        MoPubAds.loadAd(MoPubAds._interstitialOnGpEndId);

        buttonAnimationStart = GameObject.FindWithTag("startani");
        gearLevel = GameObject.Find("Gearlevel");
        truckb = GameObject.Find("Cars/truckb");

    }
    // Use this for initialization
    void Start()
    {
        // The second vehicle starts inert: its controller, its rotation script and its own
        // Detection are disabled until a hand-over turns its controller back on.
        if (truckb)
        {
            truckb.GetComponent<CarController>().enabled = false;
            truckb.GetComponent<Rotation>().enabled = false;
            truckb.GetComponent<Detection>().enabled = false;
        }

        if (carrierTruck)
        {
            // The carrier stays kinematic until Parking3 releases it.
            carrierTruck.rigidbody.isKinematic = true;
        }

        guiSkinForLable = (GUISkin)Resources.Load("guiSkinForLable");

        // The pressed sprite is loaded from Resources. The released sprite is whatever the button
        // shows at start, and the Truck1 branch swaps between the two.
        buttonAni2 = Resources.Load<Sprite>("_newgame/LIFT1");
        buttonAni = buttonAnimationStart.GetComponent<SpriteRenderer>().sprite;

        mudLift = (AudioClip)Resources.Load("Sounds/mudDrop2");
        mudDrop = (AudioClip)Resources.Load("Sounds/mudDrop");
        barrelLift = (AudioClip)Resources.Load("Sounds/");
        barrelDown = (AudioClip)Resources.Load("Sounds/");
        parkingStarted = (AudioClip)Resources.Load("Sounds/parkingStarted");
        // A dedicated source whose clip PlayDesireAudioClip sets. The isPlaying checks below stop
        // one sound from cutting off another.
        asource = gameObject.AddComponent<AudioSource>();
       asource.rolloffMode = AudioRolloffMode.Linear;

        if (tankbBodyCollider)
        {

            tankbBodyCollider.gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        if (tankbLoader)
        {
            tankbLoader.transform.rigidbody.isKinematic = true;
        }

        if (barrel_in2Obj)
        {
            barrel_in2Obj.gameObject.SetActive(false);
        }

        if (dirtParticles)
        {
            dirtParticles.gameObject.SetActive(false);
        }


        if (diggerArm)
        {
            anim = diggerArm.GetComponent<Animation>();
        }

        gamePlayScript = new GamePlayScript();

        cameraMain = GameObject.FindWithTag("GamePlay");

        // Each of these fields is re-resolved by scene path only when the Inspector already set
        // it, so a field left empty stays null.
        if (changeTruck)
        {
            changeTruck = GameObject.Find("Cars/truck").transform;
        }

        if (truck1)
        {
            truck1 = GameObject.Find("Cars/truck1").transform;
        }

        if (truck1Aram)
        {
            truck1Aram = GameObject.Find("Cars/truck1/pviotArm").transform;
        }

        if (cameraTarget)
        {
            cameraTarget = GameObject.Find("Cars/truck1/TruckTarget").transform;
        }

        UpperCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();

        startDetection = false;
        start = Time.time;
        loading1 = (Texture2D)Resources.Load("GamePlay/loading1", typeof(Texture2D));
        loading2 = (Texture2D)Resources.Load("GamePlay/loading2", typeof(Texture2D));
        // The bar background sits centred horizontally, Utils.getY(100) from the top, at the full
        // width of Utils.getX(116).
        rect1 = new Rect(Screen.width / 2 - Utils.getX(116) / 2, Utils.getY(100), Utils.getX(116), Utils.getY(20));


    }



    void Update()
    {

        // Looked up every frame because GameCom reports the end of the level through this
        // reference.
        gplayScript = GameObject.FindWithTag("GamePlay").GetComponent<GamePlayScript>();

        switch (emscreen)
        {

            case enMenuScreen.Truck1:
                if (Input.GetMouseButtonDown(0))
                {
                    // Presses are hit-tested against the sprite through UpperCamera rather than
                    // through UI events.
                    if (Mybutton.HitChecker(buttonAnimationStart, UpperCamera))
                    {
                        if (animationStateCheck)
                        {
                            buttonAnimationStart.GetComponent<SpriteRenderer>().sprite = buttonAni2;
                            // Starts whichever step the last parking snap chose. Clearing the flag
                            // afterwards stops a second tap from starting it again until a snap or
                            // coroutine re-arms it.
                            AnimationTruckOneStart(animationStates);
                            print("enum1");
                            animationStateCheck = false;
                        }

                    }

                }
                if (Input.GetMouseButtonUp(0))
                {
                    if (Mybutton.HitChecker(buttonAnimationStart, UpperCamera))
                    {
                        buttonAnimationStart.GetComponent<SpriteRenderer>().sprite = buttonAni;
                    }
                }
                break;

            case enMenuScreen.Truck2:
                if (Input.GetMouseButtonDown(0))
                {
                    if (Mybutton.HitChecker(buttonAnimationStart, UpperCamera))
                    {
                        if (!animationStateCheck)
                        {
                            AnimationTruckOneStart(animationStates);
                            print("enum2");
                            animationStateCheck = true;
                        }

                    }

                }
                break;

            default:
                break;
        }


        // All parking logic pauses while the game is crashed, over or paused. In that state the
        // bar is neither shrunk nor refilled.
        if (!GamePlayScript.isCrashed && !GamePlayScript.isGameOver && !GamePlayScript.isGamePaused)
        {
            // Casts 20 units along the vehicle's local down axis, so a tilted vehicle probes
            // beneath itself rather than straight down.
            Vector3 direction = transform.TransformDirection(Vector3.up);
            if (Physics.Raycast(transform.position, -direction, out hit, 20))
            {
                // Both handlers run on every frame the ray hits anything. Each checks the collider
                // name and its own flag, so a spot acts only on the first frame it is reached.
                VehicleA();
                VehicleB();

                // Staying over Parking keeps startDetection true, so OnGUI keeps shrinking the
                // bar. Moving off it falls through to the else branch, which refills the bar.
                if (hit.collider.name == "Parking" && !GamePlayScript.isCrashed && !GamePlayScript.isGameOver &&  pking)
                {
                    if (textHelp3)
                    {
                        textHelp3.SetActive(false);
                    }
                    if (!asource.isPlaying)
                    {
                        PlayDesireAudioClip(parkingStarted);
                        audio.Play();
                    }

                    startDetection = true;
                    Debug.Log("here in this section");


                    Debug.DrawLine(transform.position, hit.point);
                }
                else
                {

                    startDetection = false;
                    start = Time.time;
                    rect1.width = Utils.getX(116);
                }


            }
            else if (hit.collider == null && !startDetection)
            {
                start = Time.time;
                rect1.width = Utils.getX(116);
                startDetection = false;

            }
            else
            {
                start = Time.time;
                rect1.width = Utils.getX(116);
                startDetection = false;

            }
        }
    }






    /// <summary>
    /// Handles the digger-side spots. Parking2b arms the digger with state 2, and Parking3b dumps
    /// the dirt with state 4. Both snap the vehicle to the collider's x and z but keep the
    /// vehicle's own height.
    /// </summary>
    void VehicleB()
    {
        if (hit.collider.name == "Parking2b" && !parking2bCheck)
        {
            Debug.Log("good");
            if (diggerArm && diggerDirt)
            {
                if (textHelp1)
                {
                    textHelp1.SetActive(false);
                }
                if (textHelp2)
                {
                    textHelp2.SetActive(true);
                }

                // dirtPileCollider must be assigned whenever diggerArm and diggerDirt are, because
                // it is used without a check.
                ColOnOff(dirtPileCollider.gameObject,false);



                guiCheck = false;


                Debug.Log("Parking 2b");
                // Kinematic so physics cannot push the vehicle off the spot it was snapped to.
                rigidbody.isKinematic = true;
                transform.position = new Vector3(hit.collider.transform.position.x, transform.position.y, hit.collider.transform.position.z);
                transform.rotation = hit.collider.transform.rotation;
                parking2bCheck = true;
                animationStates = 2;
                animationStateCheck = true;

                // On a two-load run, the body collider is turned off and Parking3b re-armed only
                // on the second visit (pickCounter 1). On a single-load run this happens on every
                // visit.
                if (pickTwoTime)
                {
                    if (pickCounter == 1)
                    {
                        tankbBodyCollider.gameObject.GetComponent<BoxCollider>().enabled = false;
                        parking3bCheck = false;
                    }
                }
                else
                {
                    tankbBodyCollider.gameObject.GetComponent<BoxCollider>().enabled = false;
                    parking3bCheck = false;
                }
            }
        }

        if (hit.collider.name == "Parking3b" && !parking3bCheck)
        {

            if (textHelp2)
            {
                textHelp2.SetActive(false);
            }
            if (textHelp3)
            {
                textHelp3.SetActive(true);
            }


            transform.position = new Vector3(hit.collider.transform.position.x, transform.position.y, hit.collider.transform.position.z);
            transform.rotation = hit.collider.transform.rotation;
            rigidbody.isKinematic = true;
            // Parking3b starts the dump as soon as the vehicle arrives, without waiting for a tap.
            // Setting state 4 lets a later tap replay it.
            diggerArm.gameObject.GetComponent<Animation>().PlayQueued("AniDiggertcrain2B", QueueMode.PlayNow);
            StartCoroutine(DirtDownAnimation(0.3f));
            animationStates = 4;
            parking3bCheck = true;
            // Clearing parking2bCheck re-arms Parking2b for the next load.
            parking2bCheck = false;
            StartCoroutine(AnimationSound3bParking(1));

            if (pickCounter == 1)
            {

                animationStateCheck = true;
            }
            animationStateCheck = false;

            // Started by name, so it can be stopped with StopCoroutine("GameCom"); it ends the
            // level 4 seconds after the last dump starts.
            if (!pickTwoTime || pickCounter == 1)
            {
                StartCoroutine("GameCom", 4);
            }
        }
    }

    /// <summary>
    /// After t seconds, ends the level with code 2 through GamePlayScript and then shows the
    /// interstitial that Awake loaded.
    /// </summary>
    IEnumerator GameCom(float t)
    {
        yield return new WaitForSeconds(t);
        gplayScript.SetGameOverWithCrash(2);
        if (!called)
        {
            MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
            called = true;
        }
    }

    /// <summary>
    /// Handles the barrel-truck spots. Parking2 sets state 1 for the arm lift, and Parking3 sets
    /// state 3 for the unload.
    /// </summary>
    void VehicleA()
    {
        if (hit.collider.name == "Parking2" && !parking2Check)
        {
            isCars = true;
            Debug.Log("<color=red> Parking 2 </color>" + hit.collider.name);

            // Turns the camera target a further 60 degrees about y each time Parking2 is entered.
            cameraTarget.Rotate(0, 60, 0);
            rigidbody.isKinematic = true;

            transform.position = new Vector3(hit.collider.transform.position.x, transform.position.y, hit.collider.transform.position.z);
            transform.rotation = hit.collider.transform.rotation;
            animationStates = 1;
            // On the second visit of a two-load run, the loose barrel is hidden and barrel_in2Obj
            // is shown in its place. Parking3 is also re-armed.
            if (pickTwoTime)
            {
                if (pickCounter == 1)
                {
                    parking3Check = false;
                    if (barrel)
                    {
                        barrel.gameObject.SetActive(false);
                    }
                    if (barrel_in2Obj)
                    {
                        barrel_in2Obj.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                parking3Check = false;
            }
            animationStateCheck = true;
            parking2Check = true;

            guiCheck = false;

        }

        if (hit.collider.name == "Parking3" && !parking3Check)
        {
            Debug.Log("Parking3");
            rigidbody.isKinematic = true;

            transform.position = new Vector3(hit.collider.transform.position.x, transform.position.y, hit.collider.transform.position.z);
            // Unlike the other spots, this one turns the vehicle to the inverse of the collider's
            // rotation.
            transform.rotation = Quaternion.Inverse(hit.collider.transform.rotation);
            parking3Check = true;
            parking2Check = false;

            if (pickCounter == 1)
            {
                guiCheck = true;


            }

            animationStates = 3;
            animationStateCheck = true;
            // From here on, the carrier truck responds to physics.
            carrierTruck.rigidbody.isKinematic = false;

            // Started by name. One second later it turns off the camera switch.
            StartCoroutine("ButtonStop");
        }
    }


    /// <summary>
    /// Draws the hint label and the parking bar. Because the bar width is reduced here rather than
    /// in Update, this method also decides when the Parking time-out ends.
    /// </summary>
    void OnGUI()
    {
        if (pickTwoTime && guiCheck)
        {

            GUI.skin = guiSkinForLable;

            // The font scales with screen width: a 1280-pixel screen gives 1280 / 30 = 42 in
            // integer division.
            guiSkinForLable.label.fontSize = Screen.width / 30;
            GUI.Label(new Rect((Screen.width / 2) - 150, (Screen.height / 2), 500, 200), "Press Arrow Key to Stop");
        }

        if (startDetection && !GamePlayScript.isCrashed && !GamePlayScript.isGameOver && !GamePlayScript.isGamePaused)
        {
            if (rect1.width > 0)
            {
                // Each GUI call removes Utils.getX(0.4f) from a full width of Utils.getX(116). If
                // getX is proportional, the bar empties after 116 / 0.4 = 290 calls. OnGUI can run
                // several times per frame, so this is a call count, not a fixed time.
                rect1.width -= Utils.getX(0.4f);
                GUI.DrawTexture(new Rect(Screen.width / 2 - Utils.getX(116) / 2, Utils.getY(100), Utils.getX(116), Utils.getY(20)), loading1);
                // The texture coordinates shrink along with the width, so loading2 is cropped
                // instead of squashed: at half width, only its left half is drawn.
                GUI.DrawTextureWithTexCoords(rect1, loading2, new Rect(0, 0, rect1.width / Utils.getX(116), 1));
            }
            else
            {
                // Clearing the flag first means the game-over message is sent only once for each
                // empty bar.
                startDetection = false;
                Debug.Log("GameOver");
                GameObject.FindGameObjectWithTag("GamePlay").SendMessage("SetGameOverWithCrash", 2);
            }
        }
    }

    /// <summary>
    /// After t seconds, tells changeTruck's CarController that the game has started.
    /// </summary>
    IEnumerator ActiveOtherTruck(float t)
    {
        yield return new WaitForSeconds(t);
        changeTruck.gameObject.GetComponent<CarController>().isGameStarted(true);

    }

    /// <summary>
    /// Plays armanimationtruck2 backwards from its last frame (speed -1, time set to length), which
    /// lowers the arm after the lift. It then frees the truck, reactivates parking control and
    /// disarms the button.
    /// </summary>
    IEnumerator ArmAnimationReverse(float t)
    {
        yield return new WaitForSeconds(t);
        truck1Aram.animation["armanimationtruck2"].speed = -1;
        truck1Aram.animation["armanimationtruck2"].time = truck1Aram.animation["armanimationtruck2"].length;
        truck1Aram.gameObject.GetComponent<Animation>().Play("armanimationtruck2");
        rigidbody.isKinematic = false;
        cameraMain.GetComponent<ParkingController>().ActiveAgain(true);
        animationStateCheck = false;
    }




    /// <summary>
    /// Four seconds after the unload starts, reparents the barrel tagged barrel to changeTruck and
    /// adds a Rigidbody so it falls into that truck. It then plays the arm back and either hands
    /// control over or, on the first of two loads, resets the barrel.
    /// </summary>
    IEnumerator ChangeTruckDelay(float t)
    {
        yield return new WaitForSeconds(t);
        GameObject carriedBarrel = GameObject.FindGameObjectWithTag("barrel");
        carriedBarrel.transform.parent = changeTruck;
        carriedBarrel.AddComponent<Rigidbody>();
        truck1Aram.animation["armanimationtruck"].speed = -1;
        truck1Aram.animation["armanimationtruck"].time = truck1Aram.animation["armanimationtruck"].length;
        truck1Aram.gameObject.GetComponent<Animation>().Play("armanimationtruck");
        if (pickTwoTime)
        {
            if (pickCounter == 1)
            {

                if (carrierTruck)
                {
                    carrierTruck.GetComponent<Detection>().pking = true;

                }

                // Hand-over: GamePlay switches the active car and this controller is disabled.
                // gearLevel is switched off and on so its scripts' disable and enable callbacks
                // run again.
                GameObject.FindGameObjectWithTag("GamePlay").SendMessage("ChangeCar", "truck");
                GameObject.FindGameObjectWithTag("GamePlay").SendMessage("StopGameObjects", false);
                GameObject.FindWithTag("Cars").GetComponent<CarController>().enabled = false;

                gearLevel.SetActive(false);
                gearLevel.SetActive(true);
                cameraMain.GetComponent<ParkingController>().ActiveAgain(true);
                pking = true ;
            }
            else if (pickCounter == 0)
            {
                // First of two loads: BarrelScript moves the barrel back for a second pickup and
                // pickCounter becomes 1, so the next pass takes the hand-over branch.
                barrelPrefab.gameObject.GetComponent<BarrelScript>().ChangeLocationBarrel(true);

                if (pickTwoTime)
                {
                    pickCounter++;
                }

                rigidbody.isKinematic = false;
                animationStateCheck = false;
            }

        }
        else
        {

            if (carrierTruck)
            {
                carrierTruck.GetComponent<Detection>().pking = true;

            }

            GameObject.FindGameObjectWithTag("GamePlay").SendMessage("ChangeCar", "truck");
            GameObject.FindGameObjectWithTag("GamePlay").SendMessage("StopGameObjects", false);
            GameObject.FindWithTag("Cars").GetComponent<CarController>().enabled = false;

            gearLevel.SetActive(false);
            gearLevel.SetActive(true);
            cameraMain.GetComponent<ParkingController>().ActiveAgain(true);
            pking = true;
            animationStateCheck = false;

        }


    }

    /// <summary>
    /// Half a second after the digger starts, shows the scooped dirt, reactivates parking control
    /// and frees the vehicle.
    /// </summary>
    IEnumerator DiggerArmAnimation(float t)
    {
        yield return new WaitForSeconds(t);
        diggerDirt.gameObject.SetActive(true);

        cameraMain.GetComponent<ParkingController>().ActiveAgain(true);
        rigidbody.isKinematic = false;
    }

    //Dirt Animation
    IEnumerator DirtDownAnimation(float t)
    {
        // Timeline for t = 0.3: particles appear at 0.3 s, the load pile starts growing at 1.4 s
        // (0.3 + 0.3 + 0.8), and the particles stop 3 s later at 4.4 s. Only then does the
        // hand-over or the count run.
        yield return new WaitForSeconds(t);
        if (dirtParticles)
        {
            dirtParticles.gameObject.SetActive(true);
            yield return new WaitForSeconds(t + 0.8f);
            if (tankbBodyCollider)
            {
                if (tankbLoadDirt)
                {
                    tankbLoadDirt.gameObject.SetActive(true);
                    // The pile's target scale depends on which load this is: the first load uses
                    // one uniform scale, and the second uses a different scale on each axis.
                    if (pickCounter == 0)
                    {

                        iTween.ScaleTo(tankbLoadDirt.gameObject, iTween.Hash("scale", new Vector3(0.01411914f, 0.01411914f, 0.01411914f), "time", 3.0f, "easeType", iTween.EaseType.easeOutSine));
                        guiCheck = true;
                    }
                    if (pickCounter == 1)
                    {
                        iTween.ScaleTo(tankbLoadDirt.gameObject, iTween.Hash("scale", new Vector3(0.01211914f, 0.01911914f, 0.01911914f), "time", 3.0f, "easeType", iTween.EaseType.easeOutSine));
                    }
                }
                tankbBodyCollider.gameObject.GetComponent<BoxCollider>().enabled = true;
            }

            diggerDirt.gameObject.SetActive(false);

            yield return new WaitForSeconds(3);

            dirtParticles.gameObject.SetActive(false);

            // The second load, or the only load on a single-load run, hands control to the loader
            // truck. Its pking arms the Parking check, and its CarController is disabled and then
            // re-enabled so that it restarts.
            if (pickCounter == 1)
            {
                if (tankbLoader)
                {
                    tankbLoader.GetComponent<Detection>().pking = true;

                }
                if (innerCam)
                {
                    innerCam.gameObject.GetComponent<CameraSwitchScript>().CameraEnableDisable(false);
                    innerCam.gameObject.SetActive(false);
                }

                GameObject.FindGameObjectWithTag("GamePlay").SendMessage("ChangeCarb", "truckb");
                GameObject.FindGameObjectWithTag("GamePlay").SendMessage("StopGameObjects", false);
                GameObject.FindWithTag("Cars").GetComponent<CarController>().enabled = false;
                if (tankbLoader)
                {
                    tankbLoader.GetComponent<CarController>().enabled = false;


                    tankbLoader.GetComponent<CarController>().enabled = true;

                    gearLevel.SetActive(false);
                    gearLevel.SetActive(true);
                }
                tankbLoader.transform.rigidbody.isKinematic = false;

                cameraMain.GetComponent<ParkingController>().ActiveAgain(true);

            }
            else if (pickCounter == 0)
            {

                // On the first of two loads, only the counter advances and the vehicle is freed to
                // drive back to the pile.
                if (pickTwoTime)
                {
                    pickCounter++;
                    rigidbody.isKinematic = false;
                }
                else
                {
                    if (tankbLoader)
                    {
                        tankbLoader.GetComponent<Detection>().pking = true;

                    }
                    if (innerCam)
                    {
                        innerCam.gameObject.GetComponent<CameraSwitchScript>().CameraEnableDisable(false);
                        innerCam.gameObject.SetActive(false);
                    }

                    GameObject.FindGameObjectWithTag("GamePlay").SendMessage("ChangeCarb", "truckb");
                    GameObject.FindGameObjectWithTag("GamePlay").SendMessage("StopGameObjects", false);
                    GameObject.FindWithTag("Cars").GetComponent<CarController>().enabled = false;
                    if (tankbLoader)
                    {
                        tankbLoader.GetComponent<CarController>().enabled = false;


                        tankbLoader.GetComponent<CarController>().enabled = true;

                        gearLevel.SetActive(false);
                        gearLevel.SetActive(true);
                    }
                    tankbLoader.transform.rigidbody.isKinematic = false;

                    cameraMain.GetComponent<ParkingController>().ActiveAgain(true);

                }





            }
        }
    }

    /// <summary>
    /// Plays the step that matches state, but only while that spot's parking flag is still set, so
    /// a tap after leaving the spot does nothing.
    /// </summary>
    void AnimationTruckOneStart(int state)
    {
        if (state == 1)
        {

            if (parking2Check)
            {
                if (!asource.isPlaying)
                {
                    PlayDesireAudioClip(mudLift);
                    
                    audio.Play();
                }
                // Speed 1 again, since ArmAnimationReverse leaves the clip at -1 for a second trip.
                truck1Aram.animation["armanimationtruck2"].speed = 1;
                truck1Aram.gameObject.GetComponent<Animation>().Play();
                // ArmAnimationReverse lowers the arm six seconds later.
                StartCoroutine(ArmAnimationReverse(6.0f));
            }

        }

        else if (state == 2)
        {
            if (parking2bCheck)
            {
                if (!asource.isPlaying)
                {
                    PlayDesireAudioClip(mudLift);
                    asource.loop = false;
                    audio.Play();
                }
                Debug.Log("<color=red>error</color>");
                diggerArm.GetComponent<Animation>().Play();
                StartCoroutine(DiggerArmAnimation(0.5f));
            }

        }
        else if (state == 3)
        {
            if (parking3Check)
            {
                truck1Aram.animation["armanimationtruck"].speed = 1;
                truck1Aram.gameObject.GetComponent<Animation>().Play("armanimationtruck");
                StartCoroutine(ChangeTruckDelay(4.0f));
            }
        }

        else if (state == 4)
        {
            if (parking3bCheck)
            {
                diggerArm.gameObject.GetComponent<Animation>().PlayQueued("AniDiggertcrain2B", QueueMode.PlayNow);
                StartCoroutine(DirtDownAnimation(0.3f));
            }

        }
    }

    /// <summary>
    /// Requires a BoxCollider on obj.
    /// </summary>
    public void ColOnOff(GameObject obj,bool on)
    {
        obj.GetComponent<BoxCollider>().enabled = on;
        
    }

    /// <summary>
    /// Three independent checks. Hitting a Civilian plays its death, stops its movement coroutines
    /// and fails the level 2 s later. Touching a collider named body fails at once with code 3. A
    /// Cars-tagged vehicle that has not yet reached Parking2 (isCars false) fails when it touches
    /// Barrel or Barrel0.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (col.collider.tag == "Civilian" )
        {
            col.gameObject.GetComponent<Animation>().Play("Death");
            col.gameObject.GetComponent<hoMove>().StopAllCoroutines();
            StartCoroutine(FailWait());
        }
        if (col.collider.name == "body")
        {
            GameObject.FindGameObjectWithTag("GamePlay").SendMessage("SetGameOverWithCrash", 3);
            Debug.Log("tank hit");
        }
        if (transform.tag == "Cars" && !isCars)
        {
            if (col.collider.name == "Barrel" || col.collider.name == "Barrel0")
            {
                GameObject.FindGameObjectWithTag("GamePlay").SendMessage("SetGameOverWithCrash", 3);
            }
        }
    }

    IEnumerator FailWait()
    {
        yield return new WaitForSeconds(2);
        GameObject.FindGameObjectWithTag("GamePlay").SendMessage("SetGameOverWithCrash", 3);
    }

    /// <summary>
    /// Only assigns the clip; callers start playback themselves.
    /// </summary>
    void PlayDesireAudioClip(AudioClip desireClip)
    {
        asource.clip = desireClip;
    }



    /// <summary>
    /// Plays mudDrop looping after t seconds and stops it t + 2 seconds later. With t = 1, the
    /// sound runs from 1 s to 4 s.
    /// </summary>
    IEnumerator AnimationSound3bParking(float t)
    {
        yield return new WaitForSeconds(t);

        if (!asource.isPlaying)
        {
            PlayDesireAudioClip(mudDrop);
            asource.loop = true;
            audio.Play();
        }
        yield return new WaitForSeconds(t + 2);
        if (asource.isPlaying)
        {
            audio.Stop();
        }
    }

    /// <summary>
    /// Same timing as AnimationSound3bParking, but without looping.
    /// </summary>
    IEnumerator AnimationSound3Parking(float t)
    {
        yield return new WaitForSeconds(t);

        if (!asource.isPlaying)
        {
            PlayDesireAudioClip(mudDrop);
            audio.Play();
        }
        yield return new WaitForSeconds(t + 2);
        if (asource.isPlaying)
        {
            audio.Stop();
        }
    }

    /// <summary>
    /// Disables the camera switch, then hides its button.
    /// </summary>
    IEnumerator ButtonStop()
    {
        yield return new WaitForSeconds(1);
        if (buttonCamChange)
        {
            buttonCamChange.gameObject.GetComponent<CameraSwitchScript>().CameraEnableDisable(false);
            buttonCamChange.SetActive(false);
        }
    }

}
