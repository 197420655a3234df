/*
 * Plays two videos from streaming assets on a tracked image target. The note9 video plays first;
 * at 40 seconds it pauses while the dex video plays on its own renderer, and when the dex video
 * ends the note9 video resumes. When the note9 video ends it plays again and the dex switch can
 * fire once more, with dexPlayed shared between Update and the video callbacks to track this.
 * Losing tracking stops both videos and sets the animator's "waiting" trigger. Registration for
 * tracking events waits one second, and with no TrackableBehaviour in the parents the videos just
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using Vuforia;

public class DexNote9 : MonoBehaviour, ITrackableEventHandler
{
    VideoPlayer videoPlayerNote9;
    VideoPlayer videoPlayerDex;
    TrackableBehaviour mTrackableBehaviour;
    bool dexPlayed;
    public string note9Video;
    public string dexVideo;
    public Animator animator;
    public Renderer note9Renderer;
    public Renderer dexRenderer;

    void OnEnable()
    {

		// The object needs at least two VideoPlayer components; their order in GetComponents
		// decides which is the note9 player and which is the dex player.
		videoPlayerNote9 = GetComponents<VideoPlayer>()[0];
        videoPlayerNote9.url = Application.streamingAssetsPath + "/" + note9Video;
		videoPlayerDex = GetComponents<VideoPlayer>()[1];
		videoPlayerDex.url = Application.streamingAssetsPath + "/" + dexVideo;

        // SetupEvent runs one second after each enable.
        Invoke("SetupEvent", 1);

    }


    void Update()
    {
        // dexPlayed stops this firing again while Dex plays and after Note9 resumes, until Note9
        // starts over.
        if (videoPlayerNote9.isPlaying && !dexPlayed && videoPlayerNote9.time >= 40)
        {
            //Play the Dex video after 40 seconds, then resume the Note9 video when it reaches its end
            videoPlayerNote9.Pause();
            dexRenderer.enabled = true;
            dexPlayed = true;
			videoPlayerDex.Play();
            videoPlayerDex.loopPointReached -= ResumePhoneVideo;
            // Removing before adding keeps a single subscription even though this branch runs
            // again on every pass through the video.
            videoPlayerDex.loopPointReached += ResumePhoneVideo;


			
       }
    }

	/// <summary>
	/// Detected, tracked and extended-tracked start a new PlayVideo run; any other status stops
	/// both players.
	/// </summary>
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
            StartCoroutine(PlayVideo());
		}
		else
		{
			// Stopped players lose their preparation, so the next PlayVideo prepares them again.
			videoPlayerNote9.Stop();
            videoPlayerDex.Stop();
            if (animator)
            {
                animator.SetTrigger("waiting");
            }
		}
	}

    IEnumerator PlayVideo()
    {

        yield return new WaitForSeconds(0.1f);
        
        // Each player is waited on frame by frame until prepared, because SetupVideoPlayer reads
        // the video texture's size.
        videoPlayerNote9.Prepare();
        while (!videoPlayerNote9.isPrepared)
        {
            yield return null;
        }
		
        videoPlayerDex.Prepare();
		while (!videoPlayerDex.isPrepared)
		{
			yield return null;
		}
        
		SetupVideoPlayer(videoPlayerNote9, note9Renderer);
		SetupVideoPlayer(videoPlayerDex, dexRenderer);

		// The dex renderer stays hidden and dexPlayed is cleared so the 40-second switch can
		// happen on this run.
		dexRenderer.enabled = false;
		dexPlayed = false;
		videoPlayerNote9.Play();

        // Same remove-then-add pattern, so one end-of-video callback restarts the note9 video.
        videoPlayerNote9.loopPointReached -= Restart;
        videoPlayerNote9.loopPointReached += Restart;

		if (animator)
		{
			animator.SetTrigger("ready");
			animator.ResetTrigger("waiting");
		}



    }


    /// <summary>
    /// Gives the player a new render texture sized to its video, with a 16-bit depth buffer, shown
    /// through a new unlit material; the previous texture and material are destroyed so repeated
    /// detections do not pile them up.
    /// </summary>
    void SetupVideoPlayer(VideoPlayer player, Renderer renderer)
    {
		RenderTexture texture = new RenderTexture(player.texture.width, player.texture.height, 16, RenderTextureFormat.ARGB32);
		Destroy(player.targetTexture);
		player.targetTexture = texture;
		Material mat = new Material(Shader.Find("Unlit/Texture"));
		mat.mainTexture = texture;
		Destroy(renderer.material);
		renderer.material = mat;
    }
    /// <summary>
    /// dexPlayed stays true here, so Update does not switch to the dex video again while the note9
    /// video finishes.
    /// </summary>
    void ResumePhoneVideo(VideoPlayer vid)
    {
        dexRenderer.enabled = false;
        videoPlayerNote9.Play();
    }

    void Restart(VideoPlayer vid)
    {
		// Clearing the flag lets the dex video play again on the next pass.
		dexPlayed = false;
		videoPlayerNote9.Play();

        if (animator)
        {
            animator.SetTrigger("ready");
            animator.ResetTrigger("waiting");
        }
    }
    void SetupEvent()
	{
		mTrackableBehaviour = GetComponentInParent<TrackableBehaviour>();
		if (mTrackableBehaviour)
		{
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
		else
		{
			StartCoroutine(PlayVideo());
		}
	}
}
