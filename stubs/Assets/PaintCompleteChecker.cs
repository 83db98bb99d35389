/*
 * Stands in for the PaintCompleteChecker asset script (measures how much of a picture strokes
 * have covered). It keeps a grid of cells over the texture; each ClickDraw marks the cells whose
 * centre the pen's area covers (same area as RenderTexturePainter), and Progress is the share of
 * cells marked, 0..1. Reset clears the marks.
 */
using UnityEngine;

[System.Serializable]
public class PaintCompleteChecker
{
    int _texWidth;
    int _texHeight;
    Texture2D _pen;
    float _brushScale = 1f;
    int _cellSize = 1;
    int _cols;
    int _rows;
    bool[] _covered;
    int _coveredCount;

    /// <summary>Share of the grid's cells covered by strokes, 0..1 (0 before SetDataByTexture).</summary>
    public float Progress
    {
        get
        {
            if (_covered == null || _covered.Length == 0)
            {
                return 0f;
            }
            return (float)_coveredCount / _covered.Length;
        }
    }

    /// <summary>
    /// Builds the grid for tex, with the pen and brush scale the strokes use. cellSize: side of a
    /// cell in texture pixels, 0 or less for one pixel.
    /// </summary>
    public void SetDataByTexture(Texture2D tex, Texture2D pen, float brushScale, int cellSize)
    {
        _texWidth = tex != null ? tex.width : 0;
        _texHeight = tex != null ? tex.height : 0;
        _pen = pen;
        _brushScale = brushScale > 0f ? brushScale : 1f;
        _cellSize = cellSize > 0 ? cellSize : 1;
        _cols = (_texWidth + _cellSize - 1) / _cellSize;
        _rows = (_texHeight + _cellSize - 1) / _cellSize;
        _covered = new bool[_cols * _rows];
        _coveredCount = 0;
    }

    /// <summary>Marks the cells the pen's area at screenPos covers.</summary>
    public void ClickDraw(Vector2 screenPos)
    {
        if (_covered == null)
        {
            return;
        }
        int x0, y0, x1, y1;
        if (!PaintStroke.Area(screenPos, _texWidth, _texHeight, _pen, _brushScale, out x0, out y0, out x1, out y1))
        {
            return;
        }
        int rowFirst = y0 / _cellSize, rowLast = (y1 - 1) / _cellSize;
        int colFirst = x0 / _cellSize, colLast = (x1 - 1) / _cellSize;
        for (int row = rowFirst; row <= rowLast; row++)
        {
            if (!CentreInside(row, _texHeight, y0, y1)) continue;
            for (int col = colFirst; col <= colLast; col++)
            {
                if (!CentreInside(col, _texWidth, x0, x1)) continue;
                int i = row * _cols + col;
                if (!_covered[i])
                {
                    _covered[i] = true;
                    _coveredCount++;
                }
            }
        }
    }

    // Whether the centre pixel of cell index along an axis of size pixels lies in [lo, hi).
    bool CentreInside(int index, int size, int lo, int hi)
    {
        int start = index * _cellSize;
        int end = System.Math.Min(size, start + _cellSize);
        int centre = (start + end - 1) / 2;
        return centre >= lo && centre < hi;
    }

    /// <summary>Clears every mark; Progress goes back to 0.</summary>
    public void Reset()
    {
        if (_covered != null)
        {
            System.Array.Clear(_covered, 0, _covered.Length);
        }
        _coveredCount = 0;
    }
}
