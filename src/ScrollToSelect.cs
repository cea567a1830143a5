using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.InputSystem;
using System.Collections.Generic;

/// <summary>
/// Keeps the selected child of the scroll content centred vertically while it is chosen by keyboard
/// or controller.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollToSelect : MonoBehaviour
{
     [SerializeField] private float scrollSpeed = 10f;      // Đơn vị: normalized/giây
     
     private ScrollRect     _scrollRect;
     private RectTransform  _currentTarget;
     private Coroutine      _scrollCoroutine;
     private GridLayoutGroup      _gridLayout;
     private bool           _isUserScrolling = false;
     private bool  _isDragging = false;
     private float _dragCooldown = 0; // seconds


     private void Awake()
     {
         _scrollRect = GetComponent<ScrollRect>();
         _gridLayout = _scrollRect.content.GetComponent<GridLayoutGroup>();
     }

     void Update()
     {
         if (EventSystem.current == null) return;
         
         DetectUserScroll();

         // After any pointer or touch scroll, auto-centring stays off for 0.5 unscaled seconds so
         // it does not fight the user.
         if (_isDragging)
         {
             _dragCooldown -= Time.unscaledDeltaTime;
             if (_dragCooldown <= 0)
             {
                 _isDragging = false;
             }
             else
                 return;
         }

         // Lấy UI element đang chọn (không phải null và phải là con của content)
         GameObject go = EventSystem.current.currentSelectedGameObject;
         // Only selections inside this content are tracked; anything else stops any running
         // scroll.
         if(go == null || !go.transform.IsChildOf(_scrollRect.content))
         {
             // Nếu không có element con hợp lệ, reset target và dừng coroutine nếu có
             _currentTarget = null;
             if(_scrollCoroutine != null)
             {
                 StopCoroutine(_scrollCoroutine);
                 _scrollCoroutine = null;
             }
             return;
         }
         
         // Nếu selected thay đổi, cập nhật target và khởi chạy coroutine smooth scrolling
         if(_currentTarget == null || _currentTarget.gameObject != go)
         {
             _currentTarget = go.transform as RectTransform;
             // Dừng coroutine cũ nếu có
             if(_scrollCoroutine != null)
                 StopCoroutine(_scrollCoroutine);
             // Khởi chạy coroutine smooth scroll đến target mới
             _scrollCoroutine = StartCoroutine(ScrollToTargetSmooth());
         }
     }

    /// <summary>
    /// Any mouse press, wheel move or touch counts as manual scrolling and clears the UI selection.
    /// </summary>
    void DetectUserScroll()
    {
        _isUserScrolling = false;
        
        if (Mouse.current != null)
        {
            if (Mouse.current.leftButton.isPressed)
                _isUserScrolling = true; // Left click scrolling
            if (Mouse.current.scroll.ReadValue().y != 0)
                _isUserScrolling = true; // Scroll wheel activity
        }

        if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.isPressed)
        {
            _isUserScrolling = true; // Touch scrolling
        }

        if (_isUserScrolling)
        {
            _isDragging = true;
            if(EventSystem.current.currentSelectedGameObject != null)
                EventSystem.current.SetSelectedGameObject(null);
            // Refreshed every frame while scrolling, so the pause lasts 0.5 s from the last input.
            _dragCooldown = 0.5f;

        }
    }


    /// <summary>
    /// Coroutine cuộn mượt content để _currentTarget nằm giữa viewport.
    /// Sử dụng chiến lược ưu tiên: kéo từng chút một (incremental scrolling).
    /// </summary>
    private System.Collections.IEnumerator ScrollToTargetSmooth()
    {
        // Ép update layout trước
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);

        RectTransform viewPort = _scrollRect.viewport != null ? _scrollRect.viewport : (RectTransform)_scrollRect.transform;
        RectTransform content  = _scrollRect.content;


        while (_currentTarget != null)
        {
            // Layout is rebuilt each step because item rects may change while scrolling.
            Canvas.ForceUpdateCanvases();
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);

            if (CursorController.activeCursor)
            {
                CursorController.activeCursor.Refresh();
            }

            if (_isUserScrolling)
            {
                yield return null;
                continue;
            }

            // Chiều cao nội dung & viewport
            float contentHeight  = content.rect.height;
            float viewportHeight = viewPort.rect.height;

            // Nếu content không dư scroll thì thoát
            if (contentHeight <= viewportHeight)
                yield break;

            // Lấy 4 góc world
            Vector3[] targetCorners  = new Vector3[4];
            Vector3[] viewportCorners = new Vector3[4];
            _currentTarget.GetWorldCorners(targetCorners);
            viewPort.GetWorldCorners(viewportCorners);

            // Tính offset còn thiếu (delta)
            float viewportCenter = 0.5f * (viewportCorners[1].y + viewportCorners[0].y);
            var   targetCenter   = 0.5f * (targetCorners[1].y + targetCorners[0].y);
            float offset         = targetCenter - viewportCenter;


            // Quy đổi sang delta theo đơn vị normalized
            float deadZone = 0.5f; // pixel, có thể chỉnh <0.5 cho nhạy hơn
            float secureOffset = Mathf.Abs(offset) > deadZone ? offset : 0f;
            // Converts the pixel gap into normalized units, e.g. 100 px over 1000 px of scrollable
            // height gives 0.1.
            float deltaNormalized = secureOffset / (contentHeight - viewportHeight);
            float targetValue = Mathf.Clamp01(_scrollRect.verticalNormalizedPosition + deltaNormalized);

            // Di chuyển đúng tốc độ scrollSpeed
            _scrollRect.verticalNormalizedPosition = Mathf.MoveTowards(
                _scrollRect.verticalNormalizedPosition,
                targetValue,
                scrollSpeed * Time.unscaledDeltaTime);
            
            

            // Nếu đã tiến sát mục tiêu thì thoát
            if (Mathf.Approximately(_scrollRect.verticalNormalizedPosition, targetValue)
                && secureOffset == 0f)
            {
                yield break;
            }

            yield return null; // đợi frame kế
        }

    }
    
}
