/*
 * Switches a sprite by how loud the playing audio is. Every updateStep seconds it averages the
 * absolute values of sampleDataLength samples read at the clip's current playback position. Each
 * frame it shows sprite1 at or above changeValue, otherwise sprite2.
 */
using UnityEngine;

public class audloudness : MonoBehaviour
{
    public AudioSource audioSource;
    public float updateStep = 0.1f;
    public int sampleDataLength = 1024;
    private float currentUpdateTime = 0f;

    public float clipLoudness;
    private float[] clipSampleData;

    public float changeValue;

    public SpriteRenderer mat;

    public Sprite sprite1;

    public Sprite sprite2;

    private void Awake()
    {
        if (!audioSource)
        {
            Debug.LogError(GetType() + ".Awake: there was no audioSource set.");
        }

        // The buffer is sized once here, so it keeps the length that was set before Awake.
        clipSampleData = new float[sampleDataLength];
    }

    private void Update()
    {
        currentUpdateTime += Time.deltaTime;
        if (currentUpdateTime >= updateStep)
        {
            currentUpdateTime = 0f;
            audioSource.clip.GetData(clipSampleData, audioSource.timeSamples);
            clipLoudness = 0f;
            foreach (var sample in clipSampleData)
            {
                clipLoudness += Mathf.Abs(sample);
            }
            // For example, 1024 samples with an absolute sum of 102.4 give 0.1.
            clipLoudness /= sampleDataLength; //clipLoudness is what you are looking for
        }

        if (clipLoudness >= changeValue)
        {
            mat.sprite = sprite1;
        } else
        {
            mat.sprite = sprite2;
        }
    }
}
