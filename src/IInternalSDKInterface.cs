/*
 * Network, user data, sharing and webview callbacks from the internal SDK, each with a message
 * string.
 */
using UnityEngine;

public interface IInternalSDKInterface {
	void OnNetworkIsReady(string message);
	void OnUserDataIsReady(string message);
	void OnRestoreUserDataSuccessfully(string message);
	void OnRestoreUserDataFailed(string message);
	void OnShareSuccessed(string message);
	void OnShareFailed(string message);
	void OnWillOpenWebview(string message);
	void OnWillCloseWebview(string message);
}
