/*
 * Callbacks for the more-games panel's image download and visibility.
 */
using UnityEngine;

public interface IMoreGameInterface {
	void OnMoreGameDownloadImagesFinished(string message);
	void OnMoreGameDidAppear(string message);
	void OnMoreGameDidDisappear(string message);
}
