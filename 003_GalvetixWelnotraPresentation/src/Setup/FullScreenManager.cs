/*
 * Manages desktop window mode and windowed size, and saves them in PlayerPrefs. One instance
 * survives scene loads; on Android, iOS or a duplicate instance, the object destroys itself. Three
 * preference properties read PlayerPrefs on first access, cache the value, and write back only
 * when it changes. Start applies the saved mode. Update reacts in three ways: Escape toggles the
 * mode, fullscreen changes made outside this class are followed, and in windowed mode a resize is
 * saved two seconds after the size stops changing. SetupWindowed uses the saved size if there is
 * one, and otherwise picks from a fixed list ordered from largest to smallest.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityDisplay = UnityEngine.Display;

namespace Galvetix.Welnotra.Presentation.Setup
{
  public class FullScreenManager : MonoBehaviour
  {
    public static FullScreenManager Instance;

    /// <summary>
    /// This order from largest to smallest matters. The first loop in SetupWindowed takes the first
    /// entry that fits, and the second loop scans from the end.
    /// </summary>
    private readonly List<Vector2Int> _windowedResolutions = new List<Vector2Int>()
    {
      new Vector2Int(2560, 1440),
      new Vector2Int(1920, 1080),
      new Vector2Int(1280, 720),
      new Vector2Int(640, 360),
      new Vector2Int(320, 180)
    };

    private int? _preferredWidth;
    
    public int PreferredWidth
    {
      get
      {
        if (!_preferredWidth.HasValue)
        {
          // 0 means no saved size. SetupWindowed treats any non-positive value as unset and falls
          // back to the list.
          var value = PlayerPrefs.GetInt("PreferredResolutionWidth", 0);
          _preferredWidth = value;
          return value;
        }
        return _preferredWidth.Value;
      }

      set
      {
        // Comparing against the nullable field means the first assignment always writes, even if
        // the value matches what PlayerPrefs already holds.
        if (value != _preferredWidth)
        {
          _preferredWidth = value;
          PlayerPrefs.SetInt("PreferredResolutionWidth", value);
        }
      }
    }

    private int? _preferredHeight;
    
    public int PreferredHeight
    {
      get
      {
        if (!_preferredHeight.HasValue)
        {
          var value = PlayerPrefs.GetInt("PreferredResolutionHeight", 0);
          _preferredHeight = value;
          return value;
        }
        return _preferredHeight.Value;
      }

      set
      {
        if (value != _preferredHeight)
        {
          _preferredHeight = value;
          PlayerPrefs.SetInt("PreferredResolutionHeight", value);
        }
      }
    }

    private bool? _fullscreen;
    
    public bool Fullscreen
    {
      get
      {
        if (!_fullscreen.HasValue)
        {
          // With no stored key the default is 1, so a first launch starts in fullscreen.
          var value = PlayerPrefs.GetInt("PreferredResolutionFullscreen", 1) != 0;
          _fullscreen = value;
          return value;
        }
        return _fullscreen.Value;
      }

      set
      {
        if (value != _fullscreen)
        {
          _fullscreen = value;
          PlayerPrefs.SetInt("PreferredResolutionFullscreen", value ? 1 : 0);
        }
      }
    }

    private void Start()
    {
      if (Instance != null || Platform.Android || Platform.iOS)
      {
        Destroy(gameObject);
        return;
      }

      Instance = this;
      DontDestroyOnLoad(gameObject);
      
      if (Fullscreen)
      {
        SetupFullscreen();
      }
      else
      {
        SetupWindowed();
      }
    }

    /// <summary>
    /// These fields hold the last observed screen state, so Update can detect changes between
    /// frames.
    /// </summary>
    private bool _prevFullScreen;
    private int _prevWidth;
    private int _prevHeight;
    private float _timeTillSaveSettings;

    private void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        Fullscreen = !Fullscreen;
        if (Fullscreen)
        {
          SetupFullscreen();
        }
        else
        {
          SetupWindowed();
        }
        return;
      }
      else if (Screen.fullScreen != _prevFullScreen)
      {
        _prevFullScreen = Screen.fullScreen;
        if (Screen.fullScreen)
        {
          Fullscreen = true;
          SetupFullscreen();
        }
        else
        {
          Fullscreen = false;
          SetupWindowed();
        }
        return;
      }
      else if (!Fullscreen && !Screen.fullScreen)
      {
        if (Screen.width != _prevWidth ||
            Screen.height != _prevHeight)
        {
          _prevWidth = Screen.width;
          _prevHeight = Screen.height;
          
          // Every size change resets the countdown. Dragging a window edge therefore saves once,
          // two seconds after the last change.
          _timeTillSaveSettings = 2f;
        }
      }
      
      // The timer starts at 0, so on the first Update it drops below zero and the current size is
      // saved at once if the window is windowed.
      if (_timeTillSaveSettings >= 0)
      {
        _timeTillSaveSettings -= Time.deltaTime;
        if (_timeTillSaveSettings < 0 && !Fullscreen)
        {
          PreferredWidth = Screen.width;
          PreferredHeight = Screen.height;
        }
      }
    }

    private void OnDestroy()
    {
      StopAllCoroutines();
    }

    private void SetFullScreenResolution(int width, int height)
    {
      // Borderless fullscreen window, requested at 60 Hz.
      Screen.SetResolution(width, height, FullScreenMode.FullScreenWindow, 60);
    }

    private void SetupFullscreen()
    {
      SetFullScreenResolution(UnityDisplay.main.systemWidth, UnityDisplay.main.systemHeight);
    }

    private void SetupWindowed()
    {
      if (PreferredWidth > 0 && PreferredHeight > 0)
      {
        SetWindowedResolution(PreferredWidth, PreferredHeight);
        return;
      }

      // Picks the largest entry whose width is at most half the monitor width. For example, on a
      // 1920x1080 monitor the half-width is 960, so 640x360 is chosen.
      for (int i = 0; i < _windowedResolutions.Count; i++)
      {
        var resolution = _windowedResolutions[i];
        if (resolution.x <= Screen.currentResolution.width / 2 &&
            resolution.y <= Screen.currentResolution.height)
        {
          SetWindowedResolution(resolution.x, resolution.y);
          return;
        }
      }

      // Used if no entry is that small. It scans from the smallest entry upward for the first one
      // at least half the monitor width that still fits the height. For example, with a
      // 500-pixel-wide monitor, 320x180 is chosen.
      for (int i = _windowedResolutions.Count - 1; i >= 0; i--)
      {
        var resolution = _windowedResolutions[i];
        if (resolution.x >= Screen.currentResolution.width / 2 &&
            resolution.y <= Screen.currentResolution.height)
        {
          SetWindowedResolution(resolution.x, resolution.y);
          return;
        }
      }

      // Used when neither loop matched, for example when the monitor is shorter than 180 pixels.
      var minRes = _windowedResolutions[_windowedResolutions.Count - 1];
      SetWindowedResolution(minRes.x, minRes.y);
    }

    private void SetWindowedResolution(int width, int height)
    {
      Screen.SetResolution(width, height, FullScreenMode.Windowed, 60);
    }
  }
}
