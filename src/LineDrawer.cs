/*
 * Collects line segments from any caller into one static list during a frame, then draws them with
 * immediate-mode GL after the attached camera renders. Lines last only one frame, so callers must
 * add them again every frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLRETOR
{
    // Attached to a Camera, perhaps with DontDestroyOnLoad (assuming there's
    // an object tree persistent across scene loads, not just shared by
    // single scene).
    public class LineDrawer : MonoBehaviour
    {
        public Material material;

        struct Line
        {
            public Vector3 start;
            public Vector3 end;
            public Color color;
        }
        /// <summary>
        /// The list is static, so every LineDrawer draws the same shared set of lines.
        /// </summary>
        static List<Line> lines = new List<Line>();

        static int lastFrameCount;

        public static void DrawThisFrame(Vector3 start, Vector3 end, Color color)
        {
            // The first call in a new frame drops the previous frame's lines before adding.
            if(lastFrameCount != Time.frameCount) {
                lines.Clear();
                lastFrameCount = Time.frameCount;
            }

            lines.Add(new Line {start = start, end = end, color = color});
        }

        void Update() {
        }

        void OnPostRender()
        {
            // If nothing called DrawThisFrame this frame, lastFrameCount lags behind and the stale
            // lines are not drawn.
            if(enabled == false || material == null || lines == null || lastFrameCount != Time.frameCount) {
                return;
            }

            GL.PushMatrix();
            material.SetPass(0);
            GL.Begin(GL.LINES);
            for(int i = 0 ; i < lines.Count ; ++i)
            {
                Line line = lines[i];
                GL.Color(line.color);
                GL.Vertex(line.start);
                GL.Vertex(line.end);
            }
            GL.End();
            GL.PopMatrix();
        }
    }
}
