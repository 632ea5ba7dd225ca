// The engine's part, which Unity does for the game: builds level A or B in code, as its scene
// holds it, then plays it through the stand-in's step from commands read one a line:
// drive NAME, click X Y, key escape, wait SECONDS, gui.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Level
{
    static bool quit;

    /// <summary>
    /// Returns 1 when the scene letter is missing or wrong, and 0 once quit is set or standard
    /// input ends. Contains searches every argument, so "two" may come at any place after the
    /// letter.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length == 0 || (args[0] != "A" && args[0] != "B"))
        {
            Console.WriteLine("usage: example A|B [two] < commands");
            return 1;
        }
        Application.quitting += () => quit = true;
        Build(args[0], args.Contains("two"));
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }
        return 0;
    }

    /// <summary>
    /// Builds the scene and plays its first step, in which every script starts.
    /// </summary>
    public static void Build(string scene, bool pickTwoTime)
    {
        Engine.Reset();
        GameObject gamePlay = Make("GamePlay", null, 0, 0, 0);
        gamePlay.tag = "GamePlay";
        gamePlay.AddComponent<GamePlayScript>();
        gamePlay.AddComponent<ParkingController>();
        GameObject mainCamera = Make("Main Camera", null, 0, 0, -10);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        // At world (6, -3.5) under the camera's view of 16.7 x 10 units: screen pixel (688, 408).
        GameObject button = Make("AnimationButton", null, 6, -3.5f, 0);
        button.tag = "startani";
        // Resources.Load gives null when Resources/_newgame holds no file named LIFT1, and the
        // renderer is then left without a sprite.
        button.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("_newgame/LIFT1");
        Make("Gearlevel", null, 0, 0, 0);
        GameObject cars = Make("Cars", null, 0, 0, 0);
        if (scene == "B")
        {
            BuildB(cars);
        }
        else
        {
            BuildA(cars);
        }
        // Set after both builders and before the first Engine.Step, so every Detection already
        // holds the value when its Awake and Start run.
        foreach (Detection detection in Engine.objects.Select(o => o.GetComponent<Detection>()).Where(d => d != null))
        {
            detection.pickTwoTime = pickTwoTime;
        }
        Engine.Step();
    }

    static void BuildA(GameObject cars)
    {
        // truck1 is made first and keeps its controller on, so drive moves it.
        Detection truck = Truck("truck1", cars, 0, 0);
        GameObject arm = Arm(truck, "pviotArm", "armanimationtruck2", "armanimationtruck");
        // Make takes world coordinates even for a child, so the loaded barrel sits at (0, 2, -1).
        GameObject loadedBarrel = Make("BarrelLoaded", truck.gameObject, 0, 2, -1);
        loadedBarrel.tag = "barrel";
        Detection carrier = Truck("truck", cars, 12, 8);
        // Switched off so that drive passes over the carrier; GamePlayScript.ChangeCar turns it on
        // again by the path Cars/truck.
        carrier.GetComponent<CarController>().enabled = false;
        Box(carrier.gameObject, 2, 1, 2);
        GameObject barrel = Make("Barrel", null, 3, 1, 8);
        barrel.tag = "barrel";
        Box(barrel, 1, 2, 1);
        barrel.AddComponent<BarrelScript>();
        GameObject camChange = Make("CameraChangeButton", null, 0, 0, 0);
        camChange.AddComponent<CameraSwitchScript>().switchCamera = camChange.AddComponent<Camera>();

        // These fields are filled only once every object they point to exists, and before the
        // first step.
        truck.changeTruck = carrier.transform;
        truck.truck1 = truck.transform;
        truck.truck1Aram = arm.transform;
        truck.cameraTarget = Make("TruckTarget", truck.gameObject, 0, 1, 0).transform;
        truck.carrierTruck = carrier.gameObject;
        truck.barrelPrefab = barrel;
        truck.barrel = barrel.transform;
        truck.barrel_in2Obj = loadedBarrel.transform;
        truck.buttonCamChange = camChange;

        // Markers span y -0.1 to 0.1, below a truck's box at 0.5 to 1.5, so they never overlap one
        // and raise no OnCollisionEnter; Physics.Raycast can still hit them.
        Marker("Parking2", 0, 8, 90);
        Marker("Parking3", 8, 8, 90);
        Marker("Parking", 8, -8, 0);
        GameObject civilian = Make("Civilian", null, -8, 1, 0);
        civilian.tag = "Civilian";
        Box(civilian, 1, 2, 1);
        civilian.AddComponent<Animation>().AddClip("Death", 1);
        civilian.AddComponent<hoMove>();
        Box(Make("body", null, -8, 1, -8), 2, 2, 2);
    }

    static void BuildB(GameObject cars)
    {
        // Made before the digger, so that its own Start runs first.
        Detection truckb = Truck("truckb", cars, 10, 0);
        truckb.gameObject.AddComponent<Rotation>();
        // truckb gets no box of its own. Its body child carries it, and because body has no
        // Rigidbody, it only meets the boxes of objects that have one, such as the digger.
        GameObject body = Make("body", truckb.gameObject, 10, 1, 0);
        Box(body, 2, 1, 2);
        GameObject load = Make("load", truckb.gameObject, 10, 1.5f, 0);
        load.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        load.SetActive(false);

        // truckb is made first with its controller on, so drive moves truckb rather than the
        // digger until that controller is turned off.
        Detection digger = Truck("digger", cars, 0, 0);
        GameObject arm = Arm(digger, "diggerArm", "AniDiggerDig", "AniDiggertcrain2B");
        // Placed at world (0, 2, 2), in front of the arm at (0, 2, 0), and hidden at the start.
        GameObject bucketDirt = Make("bucketDirt", arm, 0, 2, 2);
        bucketDirt.SetActive(false);
        GameObject cab = Make("cabCamera", digger.gameObject, 0, 2, 0);
        cab.AddComponent<CameraSwitchScript>().switchCamera = cab.AddComponent<Camera>();
        GameObject pile = Make("dirtPile", null, 0, 1, 10);
        Box(pile, 3, 2, 3);

        digger.diggerArm = arm.transform;
        digger.diggerDirt = bucketDirt.transform;
        digger.dirtParticles = Make("dirtParticles", digger.gameObject, 0, 2, 2).transform;
        digger.tankbBodyCollider = body.transform;
        digger.tankbLoadDirt = load.transform;
        digger.tankbLoader = truckb.transform;
        digger.dirtPileCollider = pile.transform;
        digger.innerCam = cab.transform;
        digger.textHelp1 = Make("textHelp1", null, 0, 0, 0);
        digger.textHelp2 = Make("textHelp2", null, 0, 0, 0);
        digger.textHelp3 = Make("textHelp3", null, 0, 0, 0);
        digger.textHelp2.SetActive(false);
        digger.textHelp3.SetActive(false);

        Marker("Parking2b", 0, 8, 0);
        Marker("Parking3b", 6, 0, 90);
        Marker("Parking", 10, -10, 0);
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z)
    {
        GameObject o = new GameObject(name);
        if (parent)
        {
            // The parent setter keeps the world pose, so the position set next puts a child at
            // world x, y, z as well.
            o.transform.parent = parent.transform;
        }
        o.transform.position = new Vector3(x, y, z);
        return o;
    }

    static void Box(GameObject o, float x, float y, float z)
    {
        o.AddComponent<BoxCollider>().size = new Vector3(x, y, z);
    }

    static Detection Truck(string name, GameObject cars, float x, float z)
    {
        // Every truck stands at height 1 with a Rigidbody, which makes its boxes the movers in the
        // overlap test; the caller adds its box.
        GameObject truck = Make(name, cars, x, 1, z);
        truck.AddComponent<Rigidbody>();
        truck.AddComponent<CarController>();
        return truck.AddComponent<Detection>();
    }

    /// <summary>
    /// Makes the truck the level starts with the one tagged Cars, gives it a box, and makes its
    /// arm, whose default clip comes first.
    /// </summary>
    static GameObject Arm(Detection truck, string name, string defaultClip, string otherClip)
    {
        truck.gameObject.tag = "Cars";
        Box(truck.gameObject, 2, 1, 2);
        GameObject arm = Make(name, truck.gameObject, truck.transform.position.x, 2, truck.transform.position.z);
        Animation animation = arm.AddComponent<Animation>();
        animation.AddClip(defaultClip, 2);
        animation.AddClip(otherClip, 2);
        return arm;
    }

    static void Marker(string name, float x, float z, float heading)
    {
        GameObject marker = Make(name, null, x, 0, z);
        // The heading turns the marker about the vertical axis in degrees; a 4 by 4 square covers
        // the same ground at 0 or 90.
        marker.transform.rotation = Quaternion.Euler(0, heading, 0);
        Box(marker, 4, 0.2f, 4);
    }

    /// <summary>
    /// Plays one command. Screen points are pixels from the top left of the 800x480 screen.
    /// </summary>
    public static void Do(string command)
    {
        // Extra spaces are dropped; a blank line leaves no words and falls to case null.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "drive":
                // The player drives the car whose controller is on until it stands over the object.
                Transform target = GameObject.Find(words[1]).transform;
                // The first car in creation order whose controller is on and whose object is
                // active; when there is none, First throws.
                Transform car = Engine.objects.Select(o => o.GetComponent<CarController>()).First(c => c != null && c.enabled && c.gameObject.activeInHierarchy).transform;
                // Jumps in one move and keeps the car's height: drive Parking in level A puts
                // truck1 at (8, 1, -8), and the step below finds the new overlaps.
                car.position = new Vector3(target.position.x, car.position.y, target.position.z);
                Engine.Step();
                break;
            case "click":
                // Screen y is flipped to a bottom-left origin: click 688 408 gives mousePosition
                // (688, 72), which the main camera turns into world (6, -3.5).
                Input.mousePosition = new Vector3(Number(words[1]), Screen.height - Number(words[2]), 0);
                Input.mouseDown = true;
                // Press and release take separate steps, since each step clears both mouse flags
                // at its end.
                Engine.Step();
                Input.mouseUp = true;
                Engine.Step();
                break;
            case "key":
                // Case is ignored, so escape gives KeyCode.Escape; a name the enum lacks makes
                // Enum.Parse throw.
                Input.key = Enum.Parse<KeyCode>(words[1], true);
                Engine.Step();
                break;
            case "wait":
                // Seconds become steps of 0.02, rounded to the nearest whole number: wait 1 gives
                // 50 steps, and wait 0.01 gives 0.5, which rounds to even and so gives none.
                for (int i = (int)Math.Round(Number(words[1]) / Engine.deltaTime); i > 0; i--)
                {
                    Engine.Step();
                }
                break;
            case "gui":
                foreach (string drawn in GUI.drawn)
                {
                    Console.WriteLine("  " + drawn);
                }
                break;
            case null:
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    static float Number(string word)
    {
        // The invariant culture reads a decimal point the same under any locale; text that is not
        // a number throws FormatException.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
