/*
 * Holds the main camera and lets callers swap it.
 */
using UnityEngine;

namespace GameCore.Services
{
    public interface ICameraService
    {
        Camera MainCamera { get; }
        void ChangeMainCamera(Camera newCamera);
    }
}
