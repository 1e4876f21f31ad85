/*
 * Makes the sprite blink for as long as the component runs. A coroutine started in Start switches
 * it between clear and its starting colour, spending 0.4 seconds in each state.
 */
using System.Collections;
using UnityEngine;

namespace Weltaza.Games.Mirrormania
{
	public class OriginalPlayerManager : MonoBehaviour
	{
	    #region Private Attributes

	    SpriteRenderer playerSprite;
	    IEnumerator blinkingCoroutine;
	    Color playerSpriteColor;

	    #endregion

	    #region MonoBehaviour methods

	    void Start()
	    {
            playerSprite = GetComponent<SpriteRenderer>();
            // The colour is saved before the first blink so the coroutine can restore the sprite's
            // own colour.
            playerSpriteColor = playerSprite.color;

            blinkingCoroutine = BlinkPlayer(.4f);
	        StartCoroutine(blinkingCoroutine);
	    }

	    #endregion

	    #region Other methods

	    /// <summary>
	    /// waitTime is the length of each phase, so one full blink takes twice waitTime.
	    /// </summary>
	    IEnumerator BlinkPlayer(float waitTime)
	    {
	        while (true)
	        {
                playerSprite.color = Color.clear;

                yield return new WaitForSeconds(waitTime);

                playerSprite.color = playerSpriteColor;
	            yield return new WaitForSeconds(waitTime);
	        }
	    }

	    #endregion
	}
}
