/*
 * Builds the pachinko board from prefabs: a dark background mask, eight peg rows and two textured
 * side walls. The first row is rods and the rest are bumpers, alternating six and five per row
 * with a half-spacing shift. Five detectors sit along the bottom. The board is created out of the
 * world, and SetupCamera places it below the camera; sizes come from the camera's orthographic
 * size and aspect. Spawn launches tokens, and a token leaving bounds is credited to the detector
 * nearest in x.
 */
using UnityEngine;
using System.Collections.Generic;

//8 rows
// 6 - 5 - 6 - 5 - 6 - 5 - 6 - 5
// 5 detectors

public class PachinkoMachine : MonoBehaviour
{
    public Camera Camera { get; private set; }

    private const int RowCount = 8;
    private const float RowHeight = 1.0f;
    private const float BumperSpacing = 1.25f;
    private const int BumperPerRow = 6;
    private const float BumperSize = 0.5f;
    private const float TokenSize = 0.25f;
    private const float SidesExtraHeight = 50.0f;
    private const float SidesThickness = 1.0f;

    public Transform _rod;
    public Transform _bumper;
    public PachinkoToken _token;
    public Transform _side;
    public Transform _detector;
    public Transform _background;

    /// <summary>
    /// Filled in by the first MakeRod. Bumper and detector placement read it, so the rods (row 0)
    /// must be built before both.
    /// </summary>
    private float _rodHeight;
    /// <summary>
    /// Scale factors are measured from the sprite bounds on first instantiation and then reused.
    /// Zero means not measured yet.
    /// </summary>
    private float _rodScaleRef;
    private float _bumperScaleRef;
    private float _tokenScaleRef;

    public static PachinkoMachine Create(Camera camera)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load(typeof(PachinkoMachine).ToString()));
        return go.GetComponent<PachinkoMachine>().Setup(camera);
    }

    private PachinkoMachine Setup(Camera camera)
    {
        Camera = camera;

        CreateBackground();
        CreateBumpers();
        CreateSides();
        CreateDetectors();

        // The board is parked out of the world until SetupCamera moves it.
        transform.position = GameSettings.OutOfWorldVector;

        return this;
    }

    public void SetupCamera()
    {
        // Places the board three half-heights below the origin. The manager then slides it up to
        // one half-height below.
        transform.position = new Vector3(0.0f, - Camera.orthographicSize * 3.0f, 0.0f);
    }

    public void Cleanup()
    {
        Destroy(gameObject);
    }

    private Transform MakeBackground()
    {
        return Instantiate(_background);
    }

    private void CreateBackground()
    {
        MetroQuad mask = MetroQuad.Create(null);
        mask.gameObject.layer = MetroWidget.GuiLayer;
        mask.name = "BackgroundMask";
        mask.transform.parent = transform;
        mask.transform.localPosition = new Vector3(0.0f, Camera.orthographicSize, 1.0f);
        // The mask covers one full camera view, 2·aspect·size by 2·size, centered at y = size.
        mask.SetSize(2.0f * Camera.aspect * Camera.orthographicSize, 2.0f * Camera.orthographicSize);
        mask.SetColor(MetroSkin.DarkMask);
    }

    private Transform MakeRod()
    {
        Transform tr = Instantiate(_rod);
        if (_rodScaleRef == 0.0f)
        {
            Bounds bounds = tr.GetComponentInChildren<SpriteRenderer>().bounds;

            float spriteWidth = bounds.size.x;
            // Rods are scaled so their width equals the 1.25 peg spacing. Their scaled height is
            // kept for layout.
            _rodScaleRef = BumperSpacing / spriteWidth;
            _rodHeight = bounds.size.y * _rodScaleRef;
        }
        tr.localScale *= _rodScaleRef;
        return tr;
    }

    private Transform MakeBumper()
    {
        Transform tr = Instantiate(_bumper);
        if (_bumperScaleRef == 0.0f)
        {
            Bounds bounds = tr.GetComponentInChildren<SpriteRenderer>().bounds;
            
            float spriteWidth = bounds.size.x;
            // Bumpers are scaled to 0.5 units wide.
            _bumperScaleRef = BumperSize / spriteWidth;
        }
        tr.localScale *= _bumperScaleRef;
        return tr;
    }

    private bool IsOdd(int x)
    {
        return (x & 1) == 1;
    }

    private void CreateBumpers()
    {
        for (int row = 0; row < RowCount; row++)
        {
            int count = BumperPerRow;
            float offset = 0.0f;
            // Odd rows have one peg fewer and shift right by half a spacing.
            if (IsOdd(row))
            {
                count--;
                offset = 0.5f * BumperSpacing;
            }
            for (int j = 0; j < count; j++)
            {
                // Row 0 uses rods, so MakeRod runs before posY reads _rodHeight.
                Transform bumper = (row == 0) ? MakeRod() : MakeBumper();
                bumper.parent = transform;
                // With 6 pegs and 1.25 spacing, even rows run from -3.125 to 3.125 and odd rows
                // from -2.5 to 2.5.
                float posX = -0.5f * (BumperPerRow-1) * (BumperSpacing) + j * BumperSpacing + offset;
                // Row spacing is 1. Rows after the rods are raised by one token size (0.25).
                float posY = row * RowHeight + 0.5f * (_rodHeight + 0.5f);
                if (row > 0)
                {
                    posY += TokenSize;
                }
                bumper.localPosition = new Vector3(posX, posY, 0.0f);
            }
        }
    }

    private Transform MakeSide()
    {
        return Instantiate(_side);
    }

    public float SideWidth
    {
        // Distance between the outermost pegs: 5 × 1.25 = 6.25.
        get { return (BumperPerRow - 1) * BumperSpacing; }
    }

    public float SideHeight
    {
        get { return Camera.orthographicSize * 2.0f; }
    }

    private void CreateSides()
    {
        Transform left = MakeSide();
        left.parent = transform;
        // Each wall sits just outside the peg span, 50 units taller than the view. The texture
        // tiles once per unit of height. The negative x scale mirrors the left wall.
        left.localPosition = new Vector3(-0.5f * SideWidth - 0.5f * SidesThickness, 0.5f * SideHeight, -0.01f);
        left.localScale = new Vector3(-SidesThickness, SideHeight + SidesExtraHeight, 1.0f);
        left.GetComponentInChildren<Renderer>().material.mainTextureScale = new Vector2(1.0f, SideHeight + SidesExtraHeight);

        Transform right = MakeSide();
        right.parent = transform;
        right.localPosition = new Vector3(0.5f * SideWidth + 0.5f * SidesThickness, 0.5f * SideHeight, -0.01f);
        right.localScale = new Vector3(SidesThickness, SideHeight + SidesExtraHeight, 1.0f);
        right.GetComponentInChildren<Renderer>().material.mainTextureScale = new Vector2(1.0f, SideHeight + SidesExtraHeight);
    }

    private PachinkoDetector MakeDetector(Vector3 position)
    {
        Transform tr = Instantiate(_detector, position, Quaternion.identity);
        return tr.GetComponent<PachinkoDetector>();
    }

    public List<PachinkoDetector> Detectors { private set; get; }

    private void CreateDetectors()
    {
        Detectors = new List<PachinkoDetector>();

        for (int h=0;h<5;h++)
        {
            float offset = 0.5f * BumperSpacing;
            // Detector x positions are -2.5, -1.25, 0, 1.25 and 2.5, the same as the odd-row pegs.
            float x = -0.5f * (BumperPerRow - 1) * (BumperSpacing) + h * BumperSpacing + offset;
            float y = -1 + _rodHeight;
            PachinkoDetector detector = MakeDetector(new Vector3(x, y, 0.0f));
            detector.transform.parent = transform;
            Detectors.Add(detector);
        }
    }

    private PachinkoToken MakeToken()
    {
        PachinkoToken token = Instantiate(_token);
        if (_tokenScaleRef == 0.0f)
        {
            Bounds bounds = token.GetComponentInChildren<SpriteRenderer>().bounds;

            float spriteWidth = bounds.size.x;
            // Tokens are scaled to 0.25 units wide.
            _tokenScaleRef = TokenSize / spriteWidth;
        }
        token.transform.localScale *= _tokenScaleRef;
        return token;
    }

    public void Spawn(Vector3 position, Vector2 velocity)
    {
        PachinkoToken token = MakeToken();
        // The machine subscribes to each token so one that escapes is still counted.
        token.OutOfBoundsEvent += new System.Action<PachinkoToken>(OnTokenOutOfBounds);

        position.z = 0.0f;
        token.transform.position = position;
        Rigidbody2D rigid = token.rigidbody2D;
        if (rigid != null)
        {
            // Velocity is set only when the token has a 2D rigidbody.
            rigid.velocity = velocity;
        }
    }

    /// <summary>
    /// Finds the detector closest in x, starting from a 1000-unit bound. On a tie, "&lt;=" picks
    /// the later detector.
    /// </summary>
    private void OnTokenOutOfBounds(PachinkoToken token)
    {
        float posX = token.transform.position.x;

        float dist = 1000.0f;
        PachinkoDetector closest = Detectors[0];
        foreach (PachinkoDetector detector in Detectors)
        {
            float d = Mathf.Abs(posX - detector.transform.position.x);
            if (d <= dist)
            {
                closest = detector;
                dist = d;
            }
        }

        // The token is absorbed at the detector's own position.
        closest.AbsorbToken(token.collider2D, closest.transform.position);
    }
}
