/*
 * Keeps a networked player model in step with local copies of the player's name, planar velocity,
 * knocked flag and move mode. Local code writes into the model through the Set methods. Each model
 * change event calls the matching Update method, which copies the model value back into the public
 * field or name label that PlayerController reads. When a model is attached, a fresh one is first
 * seeded from the local values, then the fields are pulled from it and the handlers are
 * registered.
 */
using UnityEngine;
using Normal.Realtime;
using TMPro;
using Normal.Realtime.Examples;

public class PT_Script : RealtimeComponent<PT_Model>
{
    private TMP_Text _playernameText;
    public float _velocityx;
    public float _velocityz;
    public bool _isknocked;
    public int _playermovemode;

    /// <summary>
    /// Needs a TMP_Text in the children and a CharacterController on this object, because both are
    /// read here before any model is attached and become the seed values for a fresh model.
    /// </summary>
    private void Awake()
    {
        _playernameText = GetComponentInChildren<TMP_Text>();
        _velocityx = this.GetComponent<CharacterController>().velocity.x;
        _velocityz = this.GetComponent<CharacterController>().velocity.z;
        _isknocked = false;
        _playermovemode = 0;
    }

    /// <summary>
    /// Called when the model is set or swapped; either argument may be null, and the old model's
    /// handlers are removed so its events no longer reach this object.
    /// </summary>
    protected override void OnRealtimeModelReplaced(PT_Model previousModel, PT_Model currentModel)
    {
        if (previousModel != null)
        {
            // Unregister from events
            previousModel.xvelocityDidChange -= FloatxDidChange;
            previousModel.zvelocityDidChange -= FloatzDidChange;
            previousModel.playernameDidChange -= PlayernameDidChange;
            previousModel.isknockedDidChange -= KnockedDidChange;
            previousModel.playermovemodeDidChange -= PlayermovemodeDidChange;

        }

        if (currentModel != null)
        {
            // If this is a model that has no data set on it, populate it with the current player name and state.
            if (currentModel.isFreshModel)
            {
                currentModel.playername = _playernameText.text;

                currentModel.xvelocity = _velocityx;
                currentModel.zvelocity = _velocityz;
                currentModel.isknocked = _isknocked;
                currentModel.playermovemode = _playermovemode;
            }

            // Update the local values to match the new model
            UpdatePlayerName();
            UpdateVelocityX();
            UpdateVelocityZ();
            UpdateKnocked();
            UpdatePlayermovemode();

            // Register for events so we'll know if the values change later
            currentModel.playernameDidChange += PlayernameDidChange;
            currentModel.xvelocityDidChange += FloatxDidChange;
            currentModel.zvelocityDidChange += FloatzDidChange;
            currentModel.isknockedDidChange += KnockedDidChange;
            currentModel.playermovemodeDidChange += PlayermovemodeDidChange;

        }
    }

    // ---------------------------------------------
    // Basic property setter and change events
    // ---------------------------------------------

    private void PlayernameDidChange(PT_Model model, string value)
    {
        UpdatePlayerName();
    }

    private void UpdatePlayerName()
    {
        _playernameText.text = model.playername;
    }

    public void SetPlayername(string name)
    {
        model.playername = name;
    }

    private void FloatxDidChange(PT_Model model, float value)
    {
        UpdateVelocityX();
    }

    private void UpdateVelocityX()
    {
        _velocityx = model.xvelocity;
    }

    public void SetVelocityX(float x)
    {
        model.xvelocity = x;
    }

    private void FloatzDidChange(PT_Model model, float value)
    {
        UpdateVelocityZ();
    }

    private void UpdateVelocityZ()
    {
        _velocityz = model.zvelocity;
    }

    public void SetVelocityZ(float z)
    {
        model.zvelocity = z;
    }

    private void KnockedDidChange(PT_Model model, bool value)
    {
        UpdateKnocked();
    }

    private void UpdateKnocked()
    {
        _isknocked = model.isknocked;
    }

    /// <summary>
    /// PlayerController sets this back to false when its five-second knockout ends.
    /// </summary>
    public void SetKnocked(bool knocked)
    {
        model.isknocked = knocked;
    }

    private void PlayermovemodeDidChange(PT_Model model, int value)
    {
        UpdatePlayermovemode();
    }

    private void UpdatePlayermovemode()
    {
        // PlayerController reads these values as 0 idle, 1 walking and 2 running.
        _playermovemode = model.playermovemode;
    }

    public void SetPlayermovemode(int mode)
    {
        model.playermovemode = mode;
    }
}
