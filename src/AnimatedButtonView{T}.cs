/*
 * Drives a button's feel from Unity pointer events by tweening its RectTransform scale and
 * optional TextMeshPro text colour with DOTween, then invoking one stored callback per event.
 * Enter and exit move between normal and hover looks, down presses in, and up goes back to hover
 * or normal depending on _isHovered. While disabled, pointer handlers skip both animation and
 * callbacks, but hover tracking still updates. Each handler kills the running scale or colour
 * tween before starting another, so only one of each runs at a time.
 */
using System;
using Core.Services;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

#nullable enable


public class AnimatedButtonView<T> : ViewWithArgs<T>, 
    IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler 
    where T : IViewArgs
{
    /// <summary>
    /// Serializable so the values can be edited in the inspector; scales are absolute, so an
    /// original scale of (2,2,2) hovered goes to (1.05,1.05,1.05), not 2.1.
    /// </summary>
    [Serializable]
    public class ButtonAnimationSettings
    {
        public Vector3 hoverScale = new Vector3(1.05f, 1.05f, 1.05f);
        public Vector3 downScale = new Vector3(0.95f, 0.95f, 0.95f);
        public float scaleDuration = 0.15f;
        public Ease scaleEase = Ease.OutSine;
        
        public Color normalTextColor = Color.white;
        public Color hoverTextColor = Color.white;
        public Color downTextColor = new Color(0.8f, 0.8f, 0.8f);
        public float colorDuration = 0.15f;
        public Ease colorEase = Ease.OutSine;
        
        public float normalAlpha = 1f;
        public float disabledAlpha = 0.5f;
        public float fadeDuration = 0.2f;
    }
    
    [SerializeField]
    private ButtonAnimationSettings animationSettings = new();
    
    [SerializeField]
    public TextMeshProUGUI? Text;
    
    private Action? _onHoverEnter;
    private Action? _onHoverExit;
    private Action? _onDownClick;
    private Action? _onUpClick;
    private Action? _onClick;
    private bool _disabled;
    /// <summary>
    /// Tracks the pointer even while disabled, so OnPointerUp picks the right target after
    /// re-enabling.
    /// </summary>
    private bool _isHovered;
    
    /// <summary>
    /// Captured once in OnInitialize and used as the resting look for exit and up.
    /// </summary>
    private Vector3 _originalScale;
    private Color _originalTextColor;
    private Tweener? _scaleTweener;
    private Tweener? _colorTweener;
    private Tweener? _fadeTweener;
    
    /// <summary>
    /// Only flips the flag; CanvasGroup alpha is chosen from it in OnInitialize, not here.
    /// </summary>
    public bool Disabled { get => _disabled; set => _disabled = value; }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        _originalScale = RectTransform.localScale;
        // Unity's bool conversion treats a missing or destroyed Text as false, falling back to
        // white.
        _originalTextColor = Text ? Text.color : Color.white;
        CanvasGroup.alpha = _disabled ? animationSettings.disabledAlpha : animationSettings.normalAlpha;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_disabled) return;
        
        _onDownClick?.Invoke();
        
        // Animate to down state
        _scaleTweener?.Kill();
        // SetUpdate(true) runs the tween independent of Time.timeScale, so the press still
        // animates while the game is paused.
        _scaleTweener = RectTransform.DOScale(animationSettings.downScale, animationSettings.scaleDuration)
            .SetEase(animationSettings.scaleEase)
            .SetUpdate(true);
            
        if (Text != null)
        {
            _colorTweener?.Kill();
            _colorTweener = Text.DOColor(animationSettings.downTextColor, animationSettings.colorDuration)
                .SetEase(animationSettings.colorEase)
                .SetUpdate(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_disabled) return;
        
        _onUpClick?.Invoke();
        
        // Return to hover or normal state
        var targetScale = _isHovered ? animationSettings.hoverScale : _originalScale;
        _scaleTweener?.Kill();
        // Up while still hovered returns to hoverScale; up after leaving returns to
        // _originalScale.
        _scaleTweener = RectTransform.DOScale(targetScale, animationSettings.scaleDuration)
            .SetEase(animationSettings.scaleEase)
            .SetUpdate(true);
            
        if (Text != null)
        {
            // Same choice for colour: hoverTextColor if hovered, else the colour captured at
            // initialisation.
            var targetColor = _isHovered ? animationSettings.hoverTextColor : _originalTextColor;
            _colorTweener?.Kill();
            _colorTweener = Text.DOColor(targetColor, animationSettings.colorDuration)
                .SetEase(animationSettings.colorEase)
                .SetUpdate(true);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Set before the disabled check so hover state stays correct while disabled.
        _isHovered = true;
        if (_disabled) return;
        
        _onHoverEnter?.Invoke();
        
        // Animate to hover state
        _scaleTweener?.Kill();
        _scaleTweener = RectTransform.DOScale(animationSettings.hoverScale, animationSettings.scaleDuration)
            .SetEase(animationSettings.scaleEase)
            .SetUpdate(true);
            
        if (Text != null)
        {
            _colorTweener?.Kill();
            _colorTweener = Text.DOColor(animationSettings.hoverTextColor, animationSettings.colorDuration)
                .SetEase(animationSettings.colorEase)
                .SetUpdate(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHovered = false;
        if (_disabled) return;
        
        _onHoverExit?.Invoke();
        
        // Return to normal state
        _scaleTweener?.Kill();
        _scaleTweener = RectTransform.DOScale(_originalScale, animationSettings.scaleDuration)
            .SetEase(animationSettings.scaleEase)
            .SetUpdate(true);
            
        if (Text != null)
        {
            _colorTweener?.Kill();
            _colorTweener = Text.DOColor(_originalTextColor, animationSettings.colorDuration)
                .SetEase(animationSettings.colorEase)
                .SetUpdate(true);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Unity raises click only after down and up on this object, so this fires after
        // OnPointerUp's callback.
        if (_disabled) return;
        
        _onClick?.Invoke();
    }
    
    /// <summary>
    /// Assigns rather than combines, so each listener method keeps one callback and a later call
    /// replaces the earlier one.
    /// </summary>
    public void AddOnHoverEnterListener(Action action)
    {
        _onHoverEnter = action;
    }
    
    public void AddOnHoverExitListener(Action action)
    {
        _onHoverExit = action;
    }
    
    public void AddOnDownClickListener(Action action)
    {
        _onDownClick = action;
    }
    
    public void AddOnUpClickListener(Action action)
    {
        _onUpClick = action;
    }
    
    public void AddOnClickListener(Action action)
    {
        _onClick = action;
    }
    
    /// <summary>
    /// Kills tweens so none keep targeting this button's transform or text after destruction.
    /// </summary>
    private void OnDestroy()
    {
        // Clean up tweeners when destroyed
        _scaleTweener?.Kill();
        _colorTweener?.Kill();
        _fadeTweener?.Kill();
    }
    
    /// <summary>
    /// Runs in the editor on inspector changes; restores a settings instance if serialization left
    /// it null.
    /// </summary>
    private void OnValidate()
    {
        // Ensure animation settings are always initialized
        if (animationSettings == null)
        {
            animationSettings = new ButtonAnimationSettings();
        }
    }
}
