/*
 * Turns UDP packets from a remote device into this object's rotation, its weapon colour and its
 * shots. Start sets up the colours and references, then starts a background thread that listens on
 * a port and keeps the newest packet as a string. Each frame, Update splits that string on
 * semicolons and accepts it only if it has at least eight fields and the first seven parse as
 * floats. Fields 0–3 give an orientation that is made relative to a baseline captured with the R
 * key. Fields 4–6 give a gravity vector that picks the weapon, and field 7 is a button flag that
 * fires once per press.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Random = System.Random;
using System.Threading;

public class CubeController: MonoBehaviour {

    private enum Weapons {Red, Green, Blue, Yellow, None};

    private Thread receiveThread;
    private UdpClient client;
    public int port;

    public string lastReceivedUDPPacket = "";
    public string allReceivedUDPPackets = "";

    /// <summary>
    /// Start points all three at this object's own Transform, so setting a rotation through any of
    /// them moves the object itself.
    /// </summary>
    private Transform previousOrientation;
    private Transform toOrientation;
    private Transform defaultOrientation;
    private Vector3 baseRotation;

    private Quaternion rotation;

    private String[] splitString;

    public float speed = 0.2f;

    private bool buttonState;

    /// <summary>
    /// baseOri is the calibration pose and stays identity until R is pressed; prevOri keeps the
    /// last frame's relative orientation as the start point of the next Lerp.
    /// </summary>
    private Quaternion toOri;
    private Quaternion baseOri;
    private Quaternion prevOri;
    private Vector3 gravity;

    // Weapons
    private Transform buttonMesh;

    public GameObject bulletPrefab;
    public GameObject redBulletPrefab;
    public GameObject greenBulletPrefab;
    public GameObject yellowBulletPrefab;
    public Transform bulletSpawn;
    public float bulletSpeed = 8f;

    private Weapons currentWeapon;
    private Renderer rend;

    private Color colRed;
    private Color colBlue;
    private Color colGreen;
    private Color colYellow;

    private AudioSource source;
    public AudioClip blueSound;
    public AudioClip redSound;
    public AudioClip yellowSound;
    public AudioClip greenSound;

    void Start() {

        previousOrientation = this.transform;
        toOrientation = this.transform;
        defaultOrientation = this.transform;
        baseRotation = new Vector3(0,0,0);

        toOri = new Quaternion();
        baseOri = Quaternion.identity;
        prevOri = new Quaternion();
        gravity = new Vector3();

        buttonMesh = gameObject.transform.GetChild(0);
        currentWeapon = Weapons.None;
        buttonState = false;

        // Child 0 must exist, because its Renderer's "_Color" shows the current weapon.
        rend = this.transform.GetChild(0).gameObject.GetComponent<Renderer>();
        rend.material.shader = Shader.Find("Specular");

        colBlue = new Color(0.13f, 0.49f, 1.0f, 1.0f);
        colRed = new Color(1.0f, 0.17f, 0.17f, 1.0f);
        colGreen = new Color(0.14f, 0.97f, 0.23f, 1.0f);
        colYellow = new Color(0.98f, 0.94f, 0.05f, 1.0f);

        source = GetComponent<AudioSource>();

        
        // This runs last, so the port of 3333 set in init replaces any Inspector value before the
        // listener binds.
        init();
    }

    void Update()
    {
        // This runs before the packet is split again below, so R calibrates against the fields
        // parsed in the previous frame; the null test covers the first frame.
        if (Input.GetKeyDown(KeyCode.R) && this.splitString != null && IsValidPacket(this.splitString)) {
            baseRotation = new Vector3(float.Parse(this.splitString[2]), 
                                                float.Parse(this.splitString[0]), 
                                                float.Parse(this.splitString[1]));

            // Fields 1 and 2 swap places as y and z, and field 3 is negated as w. Incoming packets
            // use the same mapping, so the baseline and the live pose compare like for like.
            baseOri.Set(float.Parse(this.splitString[0]), float.Parse(this.splitString[2]),
                        float.Parse(this.splitString[1]), -float.Parse(this.splitString[3]));

            print("R pressed: " + baseRotation);
        }

        // lastReceivedUDPPacket is never cleared, so one packet is parsed again every frame until
        // a new one arrives; before any packet, the empty string splits into one field and fails
        // validation.
        this.splitString = getLatestUDPPacket().Split(';');

        if (IsValidPacket(splitString))
        {

            toOrientation.rotation = Quaternion.Euler(new Vector3(float.Parse(this.splitString[2]), 
                                                float.Parse(this.splitString[0]), 
                                                float.Parse(this.splitString[1])) - baseRotation);

            previousOrientation.rotation = base.transform.rotation;

            toOri.Set(float.Parse(this.splitString[0]), float.Parse(this.splitString[2]),
                        float.Parse(this.splitString[1]), -float.Parse(this.splitString[3]));

            // Multiplying by the inverse of the baseline makes the pose relative to calibration: a
            // packet equal to the baseline gives the identity rotation.
            toOri = Quaternion.Inverse(baseOri) * toOri  ;

            transform.rotation = Quaternion.Lerp(prevOri, toOri, Time.time * speed);
            prevOri = toOri;


            gravity.Set(float.Parse(this.splitString[4]), 
                        float.Parse(this.splitString[5]),
                        float.Parse(this.splitString[6]));


            // The branches are tested in order and the first match wins; 85 is a squared distance,
            // about 9.2 units. For example, gravity (0, 9.8, 0) is 8.8 from (0, 1, 0), squared
            // 77.44, so it picks Blue; a zero vector is 1 away and also picks Blue.
            if (Vector3.SqrMagnitude(gravity - new Vector3(0.0f, 1.0f, 0.0f)) < 85) {
                currentWeapon = Weapons.Blue;
                rend.material.SetColor("_Color", colBlue);
            } else if (Vector3.SqrMagnitude(gravity - new Vector3(0.0f, -1.0f, 0.0f)) < 85) {
                currentWeapon = Weapons.Green;
                rend.material.SetColor("_Color", colGreen);
            } else if (Vector3.SqrMagnitude(gravity - new Vector3(1.0f, 0.0f, 0.0f)) < 85) {
                currentWeapon = Weapons.Red;
                rend.material.SetColor("_Color", colRed);
            } else if (Vector3.SqrMagnitude(gravity - new Vector3(-1.0f, 0.0f, 0.0f)) < 85) {
                currentWeapon = Weapons.Yellow;
                rend.material.SetColor("_Color", colYellow);
            } else {
                currentWeapon = Weapons.None;
                rend.material.SetColor("_Color", Color.white);
            }


            // Only the exact string "1" counts as pressed; any other value releases the button.
            if (this.splitString[7].Equals("1")) {
                onButtonPress();
            } else {
                onButtonReleased();
            }

        }
    }

    private bool IsValidPacket(String[] fields) {
        // Field 7 is only required to exist, not to be numeric, because it is compared as text.
        if (fields == null || fields.Length < 8) {
            return false;
        }
        float value;
        for (int i = 0; i < 7; i++) {
            if (!float.TryParse(fields[i], out value)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// This fires only on the change from released to pressed. Because the same packet repeats
    /// every frame, a held button would otherwise shoot each frame.
    /// </summary>
    void onButtonPress() {
        if (!buttonState) {
            fire();
            buttonState = true;
        }        

    }

    void onButtonReleased() {
        if (buttonState) {
            buttonState = false;
        }   

    }

    private void fire() {
        // Weapons.None has no case, so a press with no weapon selected does nothing.
        switch (currentWeapon) {
            case Weapons.Blue:
                fireBlue();
                break;
            case Weapons.Red:
                fireRed();
                break;
            case Weapons.Green:
                fireGreen();
                break;
            case Weapons.Yellow:
                fireYellow();
                break;
        }
    }

    private void unfire() {
    }    

    private void fireBlue() {
        GameObject bullet = (GameObject) Instantiate (bulletPrefab, bulletSpawn.position, bulletSpawn.rotation);
        // The bullet flies along the spawn point's negative up axis and is destroyed after six
        // seconds.
        bullet.GetComponent<Rigidbody>().velocity = -bulletSpawn.transform.up * bulletSpeed;
        Destroy(bullet, 6.0f);
        source.PlayOneShot(blueSound, 1.0f);

    }

    private void fireRed() {
        // Red and yellow bullets are turned 90 degrees about Y relative to the spawn point; their
        // velocity direction stays the same as the other colours.
        GameObject bullet = (GameObject) Instantiate (redBulletPrefab, bulletSpawn.position, bulletSpawn.rotation * Quaternion.Euler(0, 90, 0));
        bullet.GetComponent<Rigidbody>().velocity = -bulletSpawn.transform.up * bulletSpeed;
        Destroy(bullet, 6.0f);
        source.PlayOneShot(redSound, 0.8f);
    }

    private void fireGreen() {
        GameObject bullet = (GameObject) Instantiate (greenBulletPrefab, bulletSpawn.position, bulletSpawn.rotation);
        bullet.GetComponent<Rigidbody>().velocity = -bulletSpawn.transform.up * bulletSpeed;
        Destroy(bullet, 6.0f);
        source.PlayOneShot(greenSound, 1.0f);
    }

    private void fireYellow() {
        GameObject bullet = (GameObject) Instantiate (yellowBulletPrefab, bulletSpawn.position, bulletSpawn.rotation * Quaternion.Euler(0, 90, 0));
        bullet.GetComponent<Rigidbody>().velocity = -bulletSpawn.transform.up * bulletSpeed;
        Destroy(bullet, 6.0f);
        source.PlayOneShot(yellowSound, 1.0f);
    }

    void init()
    {

        // initialize data
        port = 3333;

        // ---------------------------
        // Receive new orientation data
        receiveThread = new Thread(new ThreadStart(ReceiveData));
        // As a background thread, it does not keep the process alive on exit.
        receiveThread.IsBackground = true;
        receiveThread.Start();
    }


    //---------------------
    // receive things
    //---------------------

    // receive thread
    private void ReceiveData()
    {

        client = new UdpClient(port);
        while (true)
        {

            try
            {


                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                // This blocks until a datagram arrives and fills anyIP with the sender's endpoint.
                byte[] data = client.Receive(ref anyIP);


                // latest UDPpacket
                string text = Encoding.UTF8.GetString(data);
                lastReceivedUDPPacket = text;


                // This grows with every packet until getLatestUDPPacket empties it.
                allReceivedUDPPackets = allReceivedUDPPackets + text;

            }
            catch (Exception err)
            {
                // Errors are logged and the loop goes on to the next receive.
                print(err.ToString());
            }
        }
    }


    //-----------------
    // getLatestUDPPacket
    // -------------

    public string getLatestUDPPacket()
    {
        allReceivedUDPPackets = "";
        return lastReceivedUDPPacket;
    }

    void OnApplicationQuit()
    {
        // Abort interrupts the blocking Receive; closing the socket frees the port for the next start.
        if (receiveThread != null)
            receiveThread.Abort();
        if (client != null)
            client.Close();
    }

}
