/*
 * Declares the focus and zoom modes a view steps through.
 */
using UnityEngine;

public enum FocusMode { uninitialised, dimming, undimming, zoomedout, zoomingin, zoomedin, zoomingout };
