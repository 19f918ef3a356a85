/*
 * Shows a spinning 3D preview of a car inside a GUI window. The car is rendered in its own preview
 * scene, and every update that scene's render target is copied into the window background. Opening
 * the window enables the scene and builds a look-at camera. The car model is built a few updates
 * later from the car database record named by mCarName, tinted with mCarColor. SetCar and SetColor
 * rebuild the model only while one exists; otherwise they just store the value for the next build.
 * Closing disables the scene and destroys both the camera and the model.
 */
using Framework;
using Framework.Gui;
using Framework.Gfx;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

public class CCarPreviewWindow : CWindow
{
    /// <summary>
    /// Counts OnUpdate calls since the window opened or the car was changed; it decides when the
    /// model is built and when it starts spinning.
    /// </summary>
    int mUpdateCount;

    CCamera mCamera;
    CModel mCarModel;

    string mCarName;
    TColor mCarColor;


    //-----------------------------------
    // constructor / destructor
    //-----------------------------------
    public CCarPreviewWindow(string name, Rectangle rect, int renderOrder)
        : base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
    {
        mUpdateCount = 0;

        mCamera = null;
        mCarModel = null;

        // Default car key and a white body colour, used until SetCar or SetColor replace them.
        mCarName = "01";
        mCarColor = new TColor(1.0f, 1.0f, 1.0f);
    }

    public static CWindow Create(string name, Rectangle rect, int renderOrder)
    {
        return new CCarPreviewWindow(name, rect, renderOrder);
    }

    //-----------------------------------
    // public functionality
    //-----------------------------------
    public void SetCar(string name)
    {
        mCarName = name;

        // if the car is being displayed then destroy it and rebuild with the new name
        if (mCarModel != null)
        {
            EndCar();
            InitCar();
            // Resetting the counter pauses the spin: the new model stays still until the count
            // passes 50 again. SetColor, by contrast, keeps both the count and the rotation.
            mUpdateCount = 0;
        }
    }

    public string GetCar()
    {
        return mCarName;
    }

    public TColor GetColor()
    {
        return mCarColor;
    }

    public void SetColor(int index)
    {
        // The integer index becomes the colour key as text, e.g. index 3 looks up key "3".
        mCarColor = CDatabaseManager.GetColorDB().GetColor(index.ToString());

        // if the car is being displayed then destroy it and rebuild with the new color
        if (mCarModel != null)
        {
            // Rotation is saved before the rebuild and restored after, so a colour change does not
            // snap the spinning car back to its start pose.
            TAngle3 carRot = mCarModel.GetRotation();

            EndCar();
            InitCar();

            mCarModel.SetRotation(carRot);
        }
    }

    //-----------------------------------
    // internal functionality
    //-----------------------------------
    protected override void OnOpen()
    {
        // Resetting here makes the build delay in OnUpdate apply every time the window opens.
        mUpdateCount = 0;

        // prepare the preview scene
        CEngine.GetScene((int)ESceneId.CAR_PREVIEW).Enable(true);

        InitCamera();
    }

    protected override void OnClose()
    {
        CEngine.GetScene((int)ESceneId.CAR_PREVIEW).Enable(false);

        EndCamera();
        EndCar();
    }

    protected override void OnUpdate(TTime elapsed)
    {
        mUpdateCount++;
        
        // Copied every update, even before the car exists, so the window always shows the preview
        // scene's latest image.
        SetBackgroundFromRenderTarget(CEngine.GetScene((int)ESceneId.CAR_PREVIEW));

        if (mCarModel == null)
        {
            // After OnOpen the count goes 1, 2, 3, so the model is created on the third update.
            if (mUpdateCount > 2)
            {
                InitCar();
            }
        }
        else
        {
            // Spinning starts once the count passes 50. The step is a fixed 0.5 per update, so
            // spin speed follows the update rate rather than elapsed time.
            if (mUpdateCount > 50)
            {
                mCarModel.IncRotation(new TAngle3(0.5f, 0.0f, 0.0f, true));
            }
        }
    }
    private void InitCamera()
    {
        mCamera = CEngine.GetScene((int)ESceneId.CAR_PREVIEW).CreateCamera((int)ECameraId.CAR_PREVIEW, CCamera.EMode.LOOKAT, 0.1f, 100.0f, 25.0f);
        // The aspect ratio is a fixed value and does not follow the window rectangle. The camera
        // looks from (-3, 2, 8) toward a point 0.5 above the origin.
        mCamera.SetAspectRatio(1.7777778f);
        mCamera.SetPosition(-3.0f, 2.0f, 8.0f);
        mCamera.SetTarget(new TVector3(0.0f, 0.5f, 0.0f));
    }

    private void InitCar()
    {
        // Load the car database record
        CCarDatabase.TRecord carData = CDatabaseManager.GetCarDB().GetRecord(mCarName);

        mCarModel = CEngine.GetScene((int)ESceneId.CAR_PREVIEW).CreateModel(carData.mModelName);
        
        // Shadow mesh
        CMesh shadowMesh = mCarModel.GetMesh("shadow1");
        
        // The shadow mesh is optional; when present, its max distance is set to 0.1.
        if (shadowMesh != null)
            shadowMesh.SetMaxDistance(0.1f);

        // Body mesh
        CMesh bodyMesh = mCarModel.GetMesh("body1");

        // Do a pass over all meshes in the car model
        CMesh mesh = mCarModel.GetFirstMesh();
        // A car counts as reflective when its record names a normal map; only the body mesh uses
        // this flag.
        bool reflective = string.IsNullOrEmpty(carData.mNormalMap) == false;
        // If the model has no body1 mesh, bodyMesh is null and no mesh matches it, so every mesh
        // gets the NoReflection technique and no colour replacement.
        while (mesh != null)
        {
            // body has a special shader
            if (mesh == bodyMesh)
            {
                // replace shader technique
                mesh.SetShader("shaders\\Car", reflective ? "Reflection" : "NoReflection");
                mesh.ReplaceMainColor(mCarColor);
            }
            else
            {
                // replace shader technique
                mesh.SetShader("shaders\\Car", "NoReflection");
            }

            // do a pass over all shaders on the mesh
            for (int k = 0; k < mesh.GetShaderCount(); k++)
            {
                CShader shader = mesh.GetShader(k);

                if (mesh == bodyMesh)
                {
                    if (reflective) // if reflective
                    {
                        shader.SetNormalMap(0, carData.mNormalMap);
                        shader.SetEnvironmentMap("textures\\sky01");
                        shader.SetFlipNormalMapZSign(carData.mFlipNormalMapAxis);
                    }
                }

                // Ambient is black on every shader, so surface lighting comes only from the three
                // lights set below.
                shader.SetAmbientColor(new TColor(0.0f));

                // Cars not playable in the trial keep the same shaders but get black lights and
                // zero shininess. In the full version, or for demo-enabled cars, there is one
                // white key light and two fill lights at 0.4.
                if (carData.mAvailableInDemo == true || Guide.IsTrialMode == false)
                {
                    shader.SetLight(0, new TVector3(-1, 1, 1), new TColor(1.0f));
                    shader.SetLight(1, new TVector3(1, 0, 0), new TColor(0.4f));
                    shader.SetLight(2, new TVector3(0, 0, -1), new TColor(0.4f));
                    shader.SetShininess(1.0f);
                }
                else
                {
                    shader.SetLight(0, new TVector3(-1, 1, 1), new TColor(0.0f));
                    shader.SetLight(1, new TVector3(1, 0, 0), new TColor(0.0f));
                    shader.SetLight(2, new TVector3(0, 0, -1), new TColor(0.0f));
                    shader.SetShininess(0.0f);
                }

                shader.SetSpecularPower(15);
                shader.SetReflectivity(0);
            }

            // next mesh
            mesh = mCarModel.GetNextMesh();
        }
    }

    void EndCamera()
    {
        CEngine.GetScene((int)ESceneId.CAR_PREVIEW).DestroyCamera(ref mCamera);
    }

    void EndCar()
    {
        CEngine.GetScene((int)ESceneId.CAR_PREVIEW).DestroyModel(ref mCarModel);
    }

    /// <summary>
    /// Reads the database record on each call instead of using a cached value, so the answer
    /// matches the current mCarName even when no model is built.
    /// </summary>
    public bool CarAvailableInDemo()
    {
        // Load the car database record
        CCarDatabase.TRecord carData = CDatabaseManager.GetCarDB().GetRecord(mCarName);

        return (carData.mAvailableInDemo);
    }
}
