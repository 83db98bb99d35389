/*
 * Share and image-save result callbacks, each with a message string.
 */
using UnityEngine;

public interface IShareInterface {
	void OnShareSuccessed(string message);
	void OnShareFailed(string message);
	void OnSaveImageSuccessed(string message);
	void OnSaveImageFailed(string message);
}
