/*
 * Draws a segmented pie onto a Texture2D. Each piece is stored as a cumulative end-point around
 * the circle with a color. The drawing methods paint border radii and fill sectors either by
 * stamping radial lines or by filling thin triangles. Build a PieIndicator with a texture and a
 * clear color, configure it with withBorders, and call initialize before drawing, because
 * initialize sets the radius that every drawing method relies on. Pieces are filled in list order,
 * each from the previous piece's boundary to its own, and every drawing method ends with
 * Texture2D.Apply so the pixel changes reach the GPU.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PieException : Exception
{
    public PieException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// One slice of the pie, identified by Guid and by name. percentageOfPie is where the slice ends as
/// a fraction of a full turn, and radians is that same end-point as an angle.
/// </summary>
public class Piece {
  private string name_;
  private Color color_;
  private float percentageOfPie_;
  private float radians_;
  private Guid guid_;

  /// <summary>
  /// addPiece keeps radians equal to percentageOfPie times two pi; the setters change either value
  /// on its own.
  /// </summary>
  public Piece(Guid guid, string name, Color color, float percentageOfPie, float radians) {
    name_            = name;
    color_           = color;
    radians_         = radians;
    guid_            = guid;
    percentageOfPie_ = percentageOfPie;
  }

  /* Accessors */
  public Guid guid {
    get {
      return guid_;
    }
  }

  public string name {
    get {
      return name_;
    }
    set {
      name_ = value;
    }
  }

  public Color color {
    get {
      return color_;
    }
    set {
      color_ = value;
    }
  }

  public float percentageOfPie {
    get {
      return percentageOfPie_;
    }
    set {
      percentageOfPie_ = value;
    }
  }

  public float radians {
    get {
      return radians_;
    }
    set {
      radians_ = value;
    }
  }
}

public class PieIndicator {
  /* Structures */
  protected struct TextureOffset {
    private int offset_;
    private int radiusOffset_;

    public TextureOffset(int offset, int raduisOffset) {
      offset_       = offset;
      radiusOffset_ = raduisOffset;
    }
    
    /* Accessors */
    public int offset {
      set {
        offset_ = value;
      }
      get {
        return offset_;
      }
    }

    public int radiusOffset {
      set {
        radiusOffset_ = value;
      }
      get {
        return radiusOffset_;
      }
    }
  }

  /* Private: Variables */
  private Texture2D texture_;
  private Color clearColor_;
  private Color borderColor_;
  private List<Piece> pieces_;
  private TextureOffset textureOffset_;
  private float radius_;
  private Vector2 centerPoint_;
  private bool borders_;
  private int borderThickness_;
  
  private static float TWO_PI = 2 * Mathf.PI;

  /// <summary>
  /// Only these four square sizes get margins, and each set is half of the one above it, in step
  /// with the halving texture size.
  /// </summary>
  private static TextureOffset TEXTURE_1024 = new TextureOffset(16, 40);
  private static TextureOffset TEXTURE_512  = new TextureOffset(8, 20);
  private static TextureOffset TEXTURE_256  = new TextureOffset(4, 10);
  private static TextureOffset TEXTURE_128  = new TextureOffset(2, 5);
  private static TextureOffset TEXTURE_UNDEFINED  = new TextureOffset(0, 0);
  
  /// <summary>
  /// The margins are computed here, but the radius and center stay zero until initialize runs.
  /// </summary>
  public PieIndicator(Texture2D texture, Color clearColor) {
    pieces_ = new List<Piece>();
    borderColor_ = Color.white;
    clearColor_ = clearColor;
    texture_ = texture;
    setTextureOffsets();
  }
  
  /* Accessors */
  public bool borders {
    set {
      borders_ = value;
    }
    get {
      return borders_;
    }
  }
  
  public int borderThickness {
    set {
      borderThickness_ = value;
    }
    get {
      return borderThickness_;
    }
  }

  public Color borderColor {
    set {
      borderColor_ = value;
      setTextureOffsets();
    }
    get {
      return borderColor_;
    }
  }

  /// <summary>
  /// Replacing the texture recomputes only the margins; call initialize again so the radius and
  /// center match the new size.
  /// </summary>
  public Texture2D texure {
    set {
      texture_ = value;
      setTextureOffsets();
    }
    get {
      return texture_;
    }
  }

  public Color clearColor {
    set {
      clearColor_ = value;
    }
    get {
      return clearColor_;
    }
  }

  /// <summary>
  /// Returns this so configuration can be chained before initialize.
  /// </summary>
  public PieIndicator withBorders(bool border, int thickness) {
    borders_ = border;
    borderThickness_ = thickness;
    return this;
  }
  
  /// <summary>
  /// Clears all pieces and sets the geometry from the current texture. For 1024 x 1024 the radius
  /// is (1024 - 40) / 2 = 492 and the center is (512, 512). For an unlisted size such as 300, the
  /// margin is 0 and the radius reaches the edge at 150.
  /// </summary>
  public PieIndicator initialize() {
    setTextureOffsets();
    pieces_.Clear();
    radius_ = (texture_.height - textureOffset_.radiusOffset) / 2.0f;
    centerPoint_.x = texture_.width / 2.0f;
    centerPoint_.y = texture_.height / 2.0f;
    return this;
  }
  
  /// <summary>
  /// Recolors every piece with this name, not just the first one found.
  /// </summary>
  public void setPieceColor(string name, Color newColor) {
    foreach (Piece piece in pieces_) {
      if (piece.name.Equals(name)) {
        piece.color = newColor;
      }
    }
  }

  /// <summary>
  /// Returns the first piece with this name, or null when none matches.
  /// </summary>
  public Piece findPieceByName(string name) {
    Piece foundPiece = null;
    foreach (Piece piece in pieces_) {
      if (piece.name.Equals(name)) {
        foundPiece = piece;
        break;
      }
    }
    
    return foundPiece;
  }
  
  /// <summary>
  /// Returns the first piece with this Guid, or null when none has it.
  /// </summary>
  public Piece findPieceByGuid(Guid guid) {
    Piece foundPiece = null;
    foreach (Piece piece in pieces_) {
      if (piece.guid.Equals(guid)) {
        foundPiece = piece;
        break;
      }
    }
    
    return foundPiece;
  }

  public void clearPieces() {
    pieces_.Clear();
  }

  /// <summary>
  /// Stores the end-point both as given and in radians; DialRenderer passes negative fractions, so
  /// -0.4 becomes about -2.513. Pieces must be added in order around the pie, because the fill
  /// methods start each piece where the previous one ended.
  /// </summary>
  public void addPiece(Guid guid, string name, Color color, float percentageOfPie) {
    pieces_.Add(new Piece(guid, name, color, percentageOfPie, percentageOfPie * TWO_PI));
  }

  /// <summary>
  /// Always clears the whole texture first, even when borders are off, so anything already filled
  /// is lost. With borders on, it draws the radius at a full turn, which is the start line, and one
  /// radius at each piece's end-point.
  /// </summary>
  public void drawBorders() {
    clearTexture();
    
    if (borders_) {
      BresenhamLine.drawLineOnTexture(texture_, makeLine(1f), borderColor_, borderThickness_);
      foreach (Piece piece in pieces_) {
        BresenhamLine.drawLineOnTexture(texture_, makeLine(piece.percentageOfPie), borderColor_, borderThickness_);
      }
    }

    texture_.Apply();
  }
  
  /// <summary>
  /// Fills each piece with a growing fan of triangles from the previous boundary to its own,
  /// advancing 0.0035 of a turn per triangle. lastPercentage holds the previous piece's negative
  /// end-point, so negating it gives the loop's positive start. For pieces ending at -0.4 and -0.6,
  /// the second loop runs from 0.4 to 0.6.
  /// </summary>
  public void fill() {
    float lastPercentage = 0.0f;
    foreach (Piece piece in pieces_) {
      for (float percentage = -lastPercentage; percentage <= -piece.percentageOfPie; percentage += 0.0035f) {
        fillArc(lastPercentage * TWO_PI, -percentage * TWO_PI, piece.color);
      }
      lastPercentage = piece.percentageOfPie;
    }
    
    texture_.Apply();
  }
  
  /// <summary>
  /// Paints each piece by drawing one radius for every 0.001 of a turn from the previous boundary
  /// to its own. On a 1024 texture the radius is 492, so neighbouring line ends are about 3.1
  /// pixels apart at the rim; each line is drawn with a final argument of 4.
  /// </summary>
  public void fillByLine() {
    float lastPercentage = 0.0f;
    foreach (Piece piece in pieces_) {
      for (float percentage = -lastPercentage; percentage <= -piece.percentageOfPie; percentage += 0.001f) {
        BresenhamLine.drawLineOnTexture(texture_, makeLine(-percentage), piece.color, 4);
      }
      lastPercentage = piece.percentageOfPie;
    }
    
    texture_.Apply();
  }

  /// <summary>
  /// Both angles are negative, so a stop angle below piece.radians would reach into the next slice;
  /// it is raised to piece.radians instead.
  /// </summary>
  public void fillArcByLine(Piece piece, float startRadians, float stopRadians) {
    if (stopRadians < piece.radians) {
      stopRadians = piece.radians;
    }
    fillArcByLine(startRadians, stopRadians, piece.color);
  }

  /// <summary>
  /// Sweeps from startRadians down to stopRadians, both zero or negative, drawing a radius every
  /// 0.001 rad. The loop counter is the positive angle, and it is turned back into a negative
  /// fraction of a turn for makeLine. The sweep also ends after one full turn. At radius 492,
  /// neighbouring line ends are about 0.5 pixels apart.
  /// </summary>
  public void fillArcByLine(float startRadians, float stopRadians, Color color) {
    for (float angle = -startRadians; angle <= -stopRadians && angle <= TWO_PI; angle += 0.001f) {
      BresenhamLine.drawLineOnTexture(texture_, makeLine(-angle / TWO_PI), color, 4);
    }
    
    texture_.Apply();
  }

  /// <summary>
  /// Fills the triangle formed by the texture center and the rim points at startRadians and
  /// stopRadians. It passes each pixel of a bounding region to Barycentric.pointInPolygon with
  /// those three points.
  /// </summary>
  public void fillArc(float startRadians, float stopRadians, Color color) {
    float[] x = new float[3];
    float[] y = new float[3];
    x[0] = texture_.width  / 2;
    y[0] = texture_.height / 2;
    
    Vector2 a;
    a.x = Mathf.RoundToInt(x[0] + radius_ * Mathf.Cos(startRadians));
    a.y = Mathf.RoundToInt(y[0] + radius_ * Mathf.Sin(startRadians));

    int bx = Mathf.RoundToInt(centerPoint_.x + radius_ * Mathf.Cos(stopRadians));
    int by = Mathf.RoundToInt(centerPoint_.y + radius_ * Mathf.Sin(stopRadians));

    // Scans the half of the texture on the same side of the center as the stop point, widened past
    // the center by the size margin.
    int startX = (bx < (int) centerPoint_.x) ? 0 : (int) centerPoint_.x - textureOffset_.offset;
    int endX   = (bx < (int) centerPoint_.x) ? (int) centerPoint_.x + textureOffset_.offset : texture_.width;
    int startY = (by < (int) centerPoint_.y) ? 0 : (int) centerPoint_.y - textureOffset_.offset;
    int endY   = (by < (int) centerPoint_.y) ? (int) centerPoint_.y + textureOffset_.offset : texture_.height;
    
    endX = (bx < endX - startX) ? endX - startX : endX;
    endY = (by < endY - startY) ? endY - startY : endY;
    
    for (int ix = startX; ix < endX; ++ix) {
      for (int iy = startY; iy < endY; ++iy) {
        x[1] = a.x;
        x[2] = bx;
        y[1] = a.y;
        y[2] = by;
        
        if (Barycentric.pointInPolygon(3, x, y, ix, iy)) {
          // Pixels already at full alpha are left alone, so opaque earlier fills are not painted
          // over.
          if (texture_.GetPixel(ix, iy).a != 1.0) {
            texture_.SetPixel(ix, iy, color);
          }
        }
      }
    }
    
    texture_.Apply();
  }
  
  /// <summary>
  /// Returns a segment from the texture center to the rim at the given fraction of a turn, with the
  /// rim coordinates truncated toward zero by the int casts. A fraction of 0 or 1 points along +x,
  /// and -0.25 points toward lower y.
  /// </summary>
  private Line makeLine(float percentage) {
    Line line = new Line();
    line.a.x = texture_.width / 2;
    line.a.y = texture_.height / 2;
    line.b.x = line.a.x + (int) (radius_ * Mathf.Cos(TWO_PI * percentage));
    line.b.y = line.a.y + (int) (radius_ * Mathf.Sin(TWO_PI * percentage));
    
    return line;
  }

  /// <summary>
  /// Builds one array of width times height entries, over a million for 1024 x 1024, and writes it
  /// in a single SetPixels call.
  /// </summary>
  public void clearTexture() {
    Color[] reset = new Color[texture_.width * texture_.height];
    for(int i = 0; i < reset.Length; ++i) {
      reset[i] = clearColor_;
    }
    
    texture_.SetPixels(reset);
    texture_.Apply();
  }
  
  /// <summary>
  /// Only exact square sizes match; any other texture, including a non-square one, gets zero
  /// margins.
  /// </summary>
  private void setTextureOffsets() {
    if (texture_.height == 1024 && texture_.width == 1024)
      textureOffset_ = TEXTURE_1024;
    else if (texture_.height == 512 && texture_.width == 512)
      textureOffset_ = TEXTURE_512;
    else if (texture_.height == 256 && texture_.width == 256) 
      textureOffset_ = TEXTURE_256;
    else if (texture_.height == 128 && texture_.width == 128)
      textureOffset_ = TEXTURE_128;
    else textureOffset_ = TEXTURE_UNDEFINED;
  }
}
