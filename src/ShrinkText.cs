/*
 * A Text that does its own best-fit sizing and mesh building. With best fit on, _UseFitSettings
 * tries font sizes from resizeTextMaxSize down to resizeTextMinSize and keeps the first one at
 * which every character is visible. OnPopulateMesh then copies the generated glyph quads into the
 * mesh, snapped to the pixel grid, and records the line count. setEnable(false) turns the search
 * off and reuses the size found last.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShrinkText : Text
{
    public int VisibleLines { get; private set; }

    /// <summary>
    /// This is the last size the search tried, and it is used while sizing is disabled. It stays 0
    /// until a search has run.
    /// </summary>
    int mFontSize;

    private bool enable = true;

    public void setEnable(bool enable){
        this.enable = enable;
    }

    readonly UIVertex[] _tmpVerts = new UIVertex[4];

    void _UseFitSettings()
    {
        var settings = GetGenerationSettings(rectTransform.rect.size);
        // Unity's own best fit is switched off because the loop below does the search.
        settings.resizeTextForBestFit = false;

        if(!enable){
            settings.fontSize = this.mFontSize;
            cachedTextGenerator.Populate(text, settings);
            return;
        }

        if (!resizeTextForBestFit)
        {
            cachedTextGenerator.Populate(text, settings);
            return;
        }

        var min = resizeTextMinSize;
        var length = text.Length;

        // If no size fits, the loop ends with the minimum size generated. With max 40, min 20 and
        // a text that first fits at 32, sizes 40 down to 32 are generated and 32 is kept.
        for (var size = resizeTextMaxSize; size >= min; --size)
        {
            settings.fontSize = size;
            mFontSize = size;

            cachedTextGenerator.Populate(text, settings);

            if (cachedTextGenerator.characterCountVisible == length)
                break;
        }
    }
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (null == font) return;

        // The font texture rebuild callback is suppressed while the generator runs and re-enabled
        // at the end.
        m_DisableFontTextureRebuiltCallback = true;

        _UseFitSettings();

        var r = rectTransform.rect;
        var anchor = GetTextAnchorPivot(alignment);
        var pivot = Vector2.zero;
        pivot.x = Mathf.Lerp(r.xMin, r.xMax, anchor.x);
        pivot.y = Mathf.Lerp(r.yMin, r.yMax, anchor.y);

        var offset = PixelAdjustPoint(pivot) - pivot;
        var verts = cachedTextGenerator.verts;
        var unitsPerPixel = 1 / pixelsPerUnit;
        var vertCount = verts.Count;
        // The final quad of four vertices is left out of the mesh; with no vertices the count
        // becomes -4 and neither loop runs.
        vertCount -= 4;

        toFill.Clear();
        if (offset != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // i & 3 is the vertex's place within its quad, and each fourth vertex completes a
                // quad that is added.
                int tempVertsIndex = i & 3;
                _tmpVerts[tempVertsIndex] = verts[i];
                // Generator positions are scaled by 1/pixelsPerUnit into the rect's units, then
                // shifted by the pixel-snapping offset.
                _tmpVerts[tempVertsIndex].position *= unitsPerPixel;
                _tmpVerts[tempVertsIndex].position.x += offset.x;
                _tmpVerts[tempVertsIndex].position.y += offset.y;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(_tmpVerts);
            }
        }
        else
        {
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                _tmpVerts[tempVertsIndex] = verts[i];
                _tmpVerts[tempVertsIndex].position *= unitsPerPixel;
                if (tempVertsIndex == 3)
                    toFill.AddUIVertexQuad(_tmpVerts);
            }
        }

        m_DisableFontTextureRebuiltCallback = false;

        // The line count reflects the font size chosen in this pass.
        VisibleLines = cachedTextGenerator.lineCount;
    }
}
