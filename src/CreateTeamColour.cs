/*
 * Switches a renderer between its default look (blue team) and a red-team look loaded as a
 * separate asset named after the current one plus "_red". When changeMaterial is set, Apply
 * replaces the whole material. Otherwise it runs a coroutine that swaps the main texture of each
 * of the renderer's materials. If the object is inactive when Apply is called, the texture swap is
 * postponed until OnEnable. The original texture is kept in origTex, so switching back to blue
 * restores it. HueRot and GenerateHueDifference can also recolour a texture pixel by pixel, moving
 * colours near _From towards _To in HSV space.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using System.Collections;

public class CreateTeamColour : MonoBehaviour
{
    private Texture2D newTex;
    /// <summary>
    /// First main texture seen on the renderer, cached so a later blue-team Apply can put it back
    /// after a red texture has replaced it.
    /// </summary>
    private Texture2D origTex;
    /// <summary>
    /// Per-channel HSV tolerances used by HueRot; a pixel is recoloured only when all three of its
    /// differences from _From are strictly below them, so a value of 0 matches nothing.
    /// </summary>
    public float _HError;
    public float _SError;
    public float _VError;
    /// <summary>
    /// Chooses the recolouring path: true swaps the whole material, false swaps each material's
    /// main texture.
    /// </summary>
    public bool changeMaterial;
    /// <summary>
    /// Set by Apply when the object is inactive, because a coroutine cannot be started then;
    /// OnEnable checks it and runs the texture swap.
    /// </summary>
    private bool changColorWhenStart;
    public Color _From = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color _To = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Team last passed to Apply; read by the ChangeTexture coroutine, which may run later than the
    /// call that set it.
    /// </summary>
    private bool blueTeam = true;

    void Awake()
    {

    }

    void OnEnable()
    {
        // Deferred path from Apply: runs the texture swap only when it was postponed and the
        // material path is not in use.
        if (changColorWhenStart && !changeMaterial)
        {
            StartCoroutine(ChangeTexture());
        }
    }

    /// <summary>
    /// Stores the team before either path runs, so a coroutine started now or on the next OnEnable
    /// sees the new value.
    /// </summary>
    public void Apply(int teamId, bool blueTeam, bool useCache = true)
    {
        var myRenderer = GetComponent<Renderer>();

        this.blueTeam = blueTeam;
        if (this.changeMaterial)
        {
            ChangeMaterial(myRenderer, blueTeam);
        }
        else
        {
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(ChangeTexture());
            }
            else
            {
                this.changColorWhenStart = true;
            }
        }
    }

    /// <summary>
    /// Coroutine that walks the materials one at a time and waits for each red-texture load to
    /// report back before moving to the next.
    /// </summary>
    IEnumerator ChangeTexture()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            Material[] materials = renderer.materials;
            foreach (var material in materials)
            {
                // Set either right away for blue or by the load callback for red; the wait loop
                // below holds this material until then.
                bool loaded = false;

                // Cached once from the renderer's first material and then used for every material
                // in the loop.
                if (origTex == null)
                {
                    origTex = renderer.material.mainTexture as Texture2D;
                }

                if (origTex != null)
                {
                    if (blueTeam)
                    {
                        newTex = origTex;
                        material.mainTexture = origTex;
                        loaded = true;
                    }
                    else if (origTex != null)
                    {
                        // Asynchronous load of "<original texture name>_red"; on failure the
                        // material keeps its current texture, but loaded is still set so the
                        // coroutine moves on.
                        UnitySingleton<AssetsMgr>.Instance.LoadAsset<Texture2D>(origTex.name + "_red",
                        (Object o, bool result) =>
                        {
                            if (result)
                            {
                                newTex = o as Texture2D;
                                material.mainTexture = newTex;
                            }

                            loaded = true;
                        }, this);
                    }
                }

                while (!loaded) yield return null;
            }
            // Assigns the edited array back to the renderer after every material has been handled.
            renderer.materials = materials;
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Material path: for red it loads "&lt;material name&gt;_red" and replaces the renderer's
    /// material on success; for blue it leaves the material unchanged.
    /// </summary>
    void ChangeMaterial(Renderer renderer, bool blueTeam)
    {
        Material material = renderer.material;

        if (!blueTeam)
        {
            // Removes the suffixes Unity adds to instanced or cloned names, e.g. "Hull (Instance)"
            // becomes "Hull " and after Trim "Hull", so the request is for "Hull_red".
            string assetName = material.name.Replace("(Instance)",string.Empty).Replace("(Clone)",string.Empty);
            assetName = assetName.Trim(' ');
            UnitySingleton<AssetsMgr>.Instance.LoadAsset<Material>(assetName + "_red",
            (Object o, bool result) =>
            {
                if (result)
                {
                    Material myMat = o as Material;

                    renderer.material = myMat;
                }
            }, this);
        }
    }

    /// <summary>
    /// Reads every pixel of mip level 0, shifts the matches and writes the whole array into outTex,
    /// so outTex must be at least as large as inTex.
    /// </summary>
    void HueRot(Texture2D inTex, Texture2D outTex)
    {
        Color[] pixels = inTex.GetPixels(0, 0, inTex.width, inTex.height, 0);
        for (int i = 0; i < pixels.Length; i++)
        {
            float H, S, V;
            Color.RGBToHSV(pixels[i], out H, out S, out V);

            float currColorH, currColorS, currColorV;

            //RGB to HSV
            Color.RGBToHSV(this._From, out currColorH, out currColorS, out currColorV);

            // Example: _From hue 0.6, _To hue 0.0, _HError 0.05; a pixel with hue 0.62 matches,
            // and with a shift of -0.6 its hue becomes Clamp01(0.02) = 0.02. Hue is clamped, not
            // wrapped, so 0.9 + 0.3 gives 1.0.
            if (Mathf.Abs(H - currColorH) < this._HError && Mathf.Abs(S - currColorS) < this._SError &&
                Mathf.Abs(V - currColorV) < this._VError)
            {
                //convert main color of sprite from input _From to _To
                Vector3 colorHSVTransfer = this.GenerateHueDifference(this._From, this._To);

                //apply the transfer to the target
                H = (float)Mathf.Clamp01(H + colorHSVTransfer.x);
                S = (float)Mathf.Clamp01(S + colorHSVTransfer.y);
                V = (float)Mathf.Clamp01(V + colorHSVTransfer.z);

                //HSV to RGB
                float alpha = pixels[i].a;
                // The pixel's own alpha is saved and restored because HSVToRGB returns an opaque
                // colour.
                pixels[i] = Color.HSVToRGB(H, S, V);
                pixels[i].a = alpha;
            }
        }

        outTex.SetPixels(0, 0, inTex.width, inTex.height, pixels);
        outTex.Apply();
    }

    /// <summary>
    /// Returns the To minus From difference per HSV channel as (H, S, V); for example, white to
    /// pure red gives (0, 1, 0).
    /// </summary>
    Vector3 GenerateHueDifference(Color _From, Color _To)
    {
        float colorFromH, colorFromS, colorFromV;
        Color.RGBToHSV(_From, out colorFromH, out colorFromS, out colorFromV);
        float colorToH, colorToS, colorToV;
        Color.RGBToHSV(_To, out colorToH, out colorToS, out colorToV);

        return new Vector3(colorToH - colorFromH, colorToS - colorFromS, colorToV - colorFromV);
    }
}
