/*
 * Declares a 2D drawing surface for text, lines and filled rectangles, all in float coordinates
 * with packed integer colours, plus queries for the surface's size.
 */
namespace solvevan {
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;

    public interface GrphInterface {
        void drawChars(char[] text, int index, int count,
                float x, float y, float size, int argb);

        void drawLine(float x1, float y1, float x2, float y2, float d, int rgb);
        void fillRect(float x, float y, float width, float height, int rgb);

        int getHeight();
        int getWidth();
        int getWidthHeightMin();
    }
}
