/*
 * Grant and deny callbacks, each given the permission request's code.
 */
using UnityEngine;

//Permission callback interface
public interface IPermissionInterface {
    void onPermissionGranted(string requestCode);
    void onPermissionDenied(string requestCode);
}
