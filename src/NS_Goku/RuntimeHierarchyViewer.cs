/*
 * Draws an IMGUI panel for browsing the active scene's hierarchy. An empty GameObject acts as a
 * cursor, and its parent is the transform whose children are listed. While the cursor is a root,
 * the panel lists the scene roots. Clicking one that has children moves the cursor under it, and
 * "< Up" climbs back toward the roots. It uses GUILayout, so DrawRuntimeHierarchy has to be called
 * from an OnGUI pass; ToggleView shows or hides it.
 */
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine;

using On.RoR2.Networking;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using System.Linq;

namespace NS_Goku {
    internal static class RuntimeHierarchyViewer {
        static GameObject HierachyTracker = null;
        public static bool HierachyViewerPanelShow = false;

        static Vector2 scrollPosition = Vector2.zero;

        public static void DrawRuntimeHierarchy() {
            if (HierachyViewerPanelShow) {

                // The cursor object is created lazily on the first visible draw.
                if (HierachyTracker == null) {
                    HierachyTracker = new GameObject("HierachyTracker");
                }

                // A cursor that is its own root has no parent, which marks the top-level view.
                if (HierachyTracker.transform.root == HierachyTracker.transform) {

                    GameObject[] roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
                    // A 300 by 500 scroll view; both views share one scroll position.
                    scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(300), GUILayout.Height(500));
                    for (int i = 0; i < roots.Length; i++) {
                        // The cursor is skipped by name so it is not listed, and clicking a root
                        // with no children does nothing.
                        if (!roots[i].name.Contains("HierachyTracker") && GUILayout.Button(roots[i].name)) {
                            if (roots[i].transform.childCount > 0) {
                                HierachyTracker.transform.SetParent(roots[i].transform);
                            }
                        }

                    }



                    GUILayout.EndScrollView();
                }
                else {

                    if (GUILayout.Button("< Up")) {
                        // When the parent is a root, the cursor is detached and the frame ends at
                        // once, before the child list is drawn. Otherwise the cursor climbs to its
                        // grandparent.
                        if (HierachyTracker.transform.parent.root == HierachyTracker.transform.parent) {
                            HierachyTracker.transform.SetParent(null);
                            return;
                        }
                        else {
                            HierachyTracker.transform.SetParent(HierachyTracker.transform.parent.parent);
                        }
                    }

                    scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(300), GUILayout.Height(500));
                    // The cursor is itself one of these children, which is why the name filter
                    // below is needed.
                    for (int i = 0; i < HierachyTracker.transform.parent.childCount; i++) {
                        if (!HierachyTracker.transform.parent.GetChild(i).name.Contains("HierachyTracker") && GUILayout.Button(HierachyTracker.transform.parent.GetChild(i).name)) {

                            if (HierachyTracker.transform.parent.GetChild(i).childCount > 0) {
                                HierachyTracker.transform.SetParent(HierachyTracker.transform.parent.GetChild(i));
                            }

                        }
                    }

                    GUILayout.EndScrollView();
                }





            }
        }
        public static void ToggleView() {
            HierachyViewerPanelShow = !HierachyViewerPanelShow;
        }
    }
}
