/*
 * Keeps the current main camera. When the camera is replaced, it also sets that camera as the
 * world camera of the UI service's root canvas.
 */
using Core.LoopSystem;
using Core.Services;
using UnityEngine;

namespace GameCore.Services
{
    public class CameraService : Service, ICameraService
    {
        private IUIService _uiService;
        
        public Camera MainCamera { get; private set; }
        
        public CameraService(Camera mainCamera, IUIService uiService)
        {
            MainCamera = mainCamera;
            _uiService = uiService;
        }
        
        public void ChangeMainCamera(Camera newCamera)
        {
            MainCamera = newCamera;
            
            _uiService.RootCanvas.worldCamera = MainCamera;
        }
    }
}
