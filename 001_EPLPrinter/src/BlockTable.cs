/*
 * Holds one fixed-size buffer per row for an image described by a PngImageInfo header, and
 * converts between row indexes and offsets. The constructor allocates one array per row: int
 * arrays for Rgb, byte arrays for Devicen. FindIndex, IndexOfOffset and GetOffset all use the
 * relation offset = row * stride + width. CreateCell wraps one row's array in a Cell placed at
 * that row's offset.
 */
using System;
internal sealed class BlockTable
{

    private PngImageInfo header;
    private Cell.CellType cellType;
    private bool partial;
    private int stride;
    private int width;
    private int count;
    internal readonly int tileWidth;
    internal readonly int tileHeight;
    internal readonly int blockSize;
    /// <summary>
    /// After construction exactly one of these is non-null, chosen by the cell type, and it holds
    /// count rows of blockSize elements each.
    /// </summary>
    private int[][] intCells;
    private byte[][] byteCells;



    public BlockTable
      (
      PngImageInfo document,
      Cell.CellType colorModel,
      bool index,
      int width,
      int height,
      int bpc
      )
    {
        SetHeader(document);
        tileWidth = document.ahg;
        tileHeight = document.ahf;
        SetCellType(colorModel);
        // Cells are partial when index is true or when the header's ahp flag is false.
        SetPartial(index || !document.ahp);
        this.width = width;
        count = height;
        stride = bpc;
        // index also picks the row length: ahk when true, ahl otherwise.
        blockSize = (index) ?
          document.ahk :
          document.ahl;
        if
          (
          colorModel
          ==
          Cell.CellType.Rgb
          )
        {
            SetIntCells
              (new int[height][]);

            for
              (int i = 0; i < height; i++)
                GetIntCells()[i]
                  = new int[blockSize];

            SetByteCells(null);
        }
        else if
          (
          colorModel
          ==
          Cell.CellType.Devicen
          )
        {
            SetByteCells(new byte[height][]);

            for
              (int i = 0; i < height; i++)
                GetByteCells()[i]
                  = new byte[blockSize];

            SetIntCells(null);
        }
        else
            throw
              new ChannelException
            (StringTable.bad(1869651595));
    }



    public PngImageInfo GetHeader()
    {
        return header;
    }

    private void SetHeader(PngImageInfo
      value)
    {
        header = value;
    }



    public Cell.CellType GetCellType()
    {
        return cellType;
    }



    private void SetCellType(Cell.CellType value)
    {
        cellType = value;
    }



    public bool IsPartial()
    {
        return partial;
    }



    private void SetPartial(bool value)
    {
        partial = value;
    }



    public int GetStride()
    {
        return stride;
    }



    private void SetStride(int value)
    {
        stride = value;
    }

    public int GetWidth()
    {
        return width;
    }



    private void SetWidth(int value)
    {
        width = value;
    }

    public int GetCount()
    {
        return count;
    }



    private void SetCount(int value)
    {
        count = value;
    }

    public int[][] GetIntCells()
    {
        return intCells;
    }


    private void SetIntCells(int[][] value)
    {
        intCells = value;
    }


    public byte[][] GetByteCells()
    {
        return byteCells;
    }


    private void SetByteCells(byte[][] value)
    {
        byteCells = value;
    }


    /// <summary>
    /// Maps a position to the row whose span holds it, clamped to the first or last row. With width
    /// 10 and stride 4, yPos 22 gives (22 - 10) / 4 = 3, and yPos 5 gives -5 / 4, which C#
    /// truncates to -1 and clamps to 0. A table with no rows returns -1, and a zero stride throws
    /// DivideByZeroException.
    /// </summary>
    public int FindIndex(int yPos)
    {
        int row = (yPos - GetWidth()) / GetStride();

        if (row < 0)
            return 0;
        else
        {
            if (row >= GetCount())
                return GetCount() - 1;

            return row;
        }
    }


    /// <summary>
    /// Unlike FindIndex, this returns a row only for a position exactly on a row start inside the
    /// table, and -1 otherwise. With width 10 and stride 4, 18 gives row 2, while 19 or 6 give -1.
    /// </summary>
    public int IndexOfOffset(int yPos)
    {
        yPos -= GetWidth();

        int row = (yPos >= 0 && yPos % GetStride() == 0) ?
          yPos / GetStride() : -1;

        if (row >= GetCount())
            return -1;
        else
            return row;
    }
    /// <summary>
    /// The width field acts as the offset of row 0.
    /// </summary>
    public int GetOffset(int row)
    {
        return row * GetStride() + GetWidth();
    }


    public Cell CreateCell(int row)
    {
        // The row is checked against the row count first, so a bad row fails with FormatException
        // rather than an index error.
        if (row < 0 || row >= GetCount())
        {
            throw new FormatException(
              StringTable.bad(1869651511) + row +
              StringTable.bad(1869651494) + GetCount());
        }

        Cell coord;

        if (GetCellType() == Cell.CellType.Rgb)
            coord = new Cell(GetHeader(), GetCellType(),
              IsPartial(), GetIntCells()[row], null);
        else
            coord = new Cell(GetHeader(), GetCellType(),
              IsPartial(), null, GetByteCells()[row]);

        coord.SetRow(GetOffset(row));

        return coord;
    }
}
