/*
 * Steers pursuing agents across a 9-by-50 grid in this object's local space, with columns along
 * local z and rows running toward negative local x. Each frame Update spreads scent outward from
 * two fixed source cells in row 0. Each pursuer passed to UpdatePursuingAgent marks its own cell
 * and any offset cells as blocked, and ComputeDiffusion zeroes scent in those cells.
 * UpdatePursuingAgent then returns the centre of the strongest-scented neighbouring cell, so the
 * returned points lead toward the sources and around cells other pursuers hold. IsInFrontOfAgent
 * reads the same blocked cells, and optional tinted tiles display the field.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollabDiffusion : MonoBehaviour {
  public bool showVisualization = false;
  public bool completelyDisabled = false; // just in case we need to enable to check tunneling
  public GameObject visualizerPrefab;
  private const int gridWidth = 9;
  private const int gridLength = 50;
  
  public class GridCoord
  {
    public int x;
    public int y;
    
    public GridCoord(int ex, int wy)
    {
      x = ex;
      y = wy;
    }
  };
  
  /// <summary>
  /// Both are set in Start. With cellSize 1.5, column 0's centre is -(1.5 + 1.5 * 3) = -6, so
  /// column x is centred at z = -6 + 1.5x. That puts column 4 at 0 and column 8 at 6.
  /// </summary>
  float startXTileCenter;
  float startXTileEdge;
  
  public static CollabDiffusion instance;
  private float cellSize = 1.5f;
  private float maxScent = 1000.0f;
  
  int lastTargetX = 0;
  
  /// <summary>
  /// Each grid has one extra row (index 50) so reads of y+1 or y+2 from the last rows stay in
  /// bounds. Nothing writes that row, so it always reads as zero.
  /// </summary>
  private float[,] diffusionGrid = new float[gridWidth, gridLength+1];
  /// <summary>
  /// A 1 marks a cell held by a pursuer or its offsets.
  /// </summary>
  private int[,] enemyGrid = new int[gridWidth, gridLength+1];
  private MeshFilter[,] visualizationGrid = new MeshFilter[gridWidth, gridLength+1];
  private Dictionary<string, Color[]> scentToColors = new Dictionary<string, Color[]>();
  
  private Dictionary<GameObject, List<GridCoord>> pursuersToCoords = new Dictionary<GameObject, List<GridCoord>>();
  
  void Awake()
  {
    instance = this;
  }
  
  void Start () {
    // ComputeDiffusion starts at y = 1 and never rewrites row 0, so these two cells stay at
    // maxScent and act as permanent sources.
    diffusionGrid[3,0] = maxScent;
    diffusionGrid[5,0] = maxScent;
    
    startXTileCenter = -((cellSize) + (cellSize * (gridWidth / 3)));
    startXTileEdge = startXTileCenter - (cellSize / 2.0f); // same as -6.75
    
    if(showVisualization)
    {
      InitVisualizationObjects();
    }
  }
  
  void InitVisualizationObjects()
  {
    Vector3 instantiateLoc = transform.position;
    instantiateLoc.y = -0.7f;
    
    // Creates one tile per cell of the first 50 rows, parented here and placed at local (-y * 1.5,
    // -0.75, -6 + 1.5x). For example, cell (2,10) sits at (-15, -0.75, -3).
    for(int x = 0; x < gridWidth; ++x)
    {
      for(int y = 0; y < gridLength; ++y)
      {
        GameObject newObj = Instantiate(visualizerPrefab, instantiateLoc, Quaternion.identity) as GameObject;
        instantiateLoc.z = startXTileCenter + (x * cellSize);
        instantiateLoc.x = -y * cellSize;
        instantiateLoc.y = -0.75f;
        newObj.name = "Visualization at " + x + "," + y;
        newObj.transform.parent = transform;
        newObj.transform.localPosition = instantiateLoc;
        
        visualizationGrid[x,y] = newObj.GetComponent<MeshFilter>();
      }
    }
  }
  
  /**
   *
   *Public interface methods
   *
   */
  public void Reset()
  {
    // Only occupancy is cleared; scent values keep their current state.
    pursuersToCoords.Clear();
    
    for(int x = 0; x < gridWidth; ++x)
    {
      for(int y = 0; y < gridLength; ++y)
      {
        enemyGrid[x, y] = 0;
      }
    }
  }
  
  public void RemovePursuingAgent(GameObject p)
  {
    if(pursuersToCoords.ContainsKey(p))
    {
      ClearPursuersFromEnemyGrid(p);
      pursuersToCoords.Remove(p);
    }
  }
  
  void ClearPursuersFromEnemyGrid(GameObject p)
  {
    if(pursuersToCoords.ContainsKey(p) && pursuersToCoords[p] != null)
    {
      foreach(GridCoord coord in pursuersToCoords[p])
        enemyGrid[coord.x, coord.y] = 0;
    }
  }
  
  public bool IsInFrontOfAgent(Vector3 pos)
  {
    Vector3 localPos = transform.InverseTransformPoint(pos);
    // Uses the same bounds as UpdatePursuingAgent: local x from -75 to 0, and z within ±6.
    if(localPos.x > 0.0f || localPos.x < -(gridLength * cellSize) || localPos.z < -(4 * cellSize) || localPos.z > 4 * cellSize)
      return false;
    
    GridCoord gridCoord = GridCellForPosition(localPos);
    
    string debugStr = string.Empty;
    for(int i = 0; i < gridWidth; ++i)
    {
      for(int j = 0; j < gridLength; ++j)
      {
        if(enemyGrid[i,j] == 1)
          debugStr += i + "," + j + " - ";
      }
    }
    
    if(gridCoord.x == int.MaxValue || gridCoord.y == int.MaxValue)
      return false;
    //for left and center tiles
    if(gridCoord.y < (gridLength-1))
    {
      // Returns true when either of the next two rows in the same column is occupied. At row 48
      // the y+2 read lands on the always-zero extra row.
      if(enemyGrid[gridCoord.x, gridCoord.y+1] == 1 || enemyGrid[gridCoord.x, gridCoord.y+2] == 1)
        return true;
    }
    
    return false;
  }
  
  //returns a position at destTransform + return value
  public Vector3 UpdatePursuingAgent(GameObject p, Vector2[] alsoBlockOffsets)
  {
    if(completelyDisabled)
      return Vector3.zero;
    
    // The previous cells are unmarked first, so a pursuer that leaves the grid returns below with
    // nothing marked.
    ClearPursuersFromEnemyGrid(p);
    
    Vector3 localPos = transform.InverseTransformPoint(p.transform.position);
      
    //update the enemy grid
    if(localPos.x > 0.0f || localPos.x < -(gridLength * cellSize) || localPos.z < -(4 * cellSize) || localPos.z > 4 * cellSize)
    {
      return Vector3.zero;
    }
    GridCoord gridCoord = GridCellForPosition(localPos);
    
    if(gridCoord.x == int.MaxValue)
    {
      return Vector3.zero;
    }
    
    if(!pursuersToCoords.ContainsKey(p))
      pursuersToCoords.Add(p, new List<GridCoord>());
    
    pursuersToCoords[p].Clear();
    pursuersToCoords[p].Add(gridCoord);

    enemyGrid[gridCoord.x, gridCoord.y] = 1;
    // Offsets are cell steps relative to the pursuer's cell; for example, (0,1) also blocks the
    // next row. Offsets landing outside columns 0–8 or rows 0–49 are skipped. The rest are
    // recorded so they can be cleared later.
    foreach(Vector2 offset in alsoBlockOffsets)
    {
      if((offset.x + gridCoord.x) < 0 || (offset.x + gridCoord.x) > (gridWidth-1) || (offset.y + gridCoord.y) < 0 || (offset.y + gridCoord.y) > (gridLength-1))
        continue;
      
      GridCoord newCoord = new GridCoord((int)offset.x + gridCoord.x, (int)offset.y + gridCoord.y);
      enemyGrid[newCoord.x, newCoord.y] = 1;
      pursuersToCoords[p].Add(newCoord);
    }
    
    float highestScent = diffusionGrid[gridCoord.x, gridCoord.y];
    // Pursuers in an edge column are still marked but get no steering. This early return also
    // keeps the x-1 and x+1 reads below in bounds.
    if(gridCoord.x == 0 || gridCoord.x == (gridWidth - 1))
      return Vector3.zero;
    // Picks the strongest of the current cell and its four neighbours, checked in the order left,
    // lower row, right, upper row. Because the comparison is a strict <, ties keep the earlier
    // choice, and staying put wins when nothing is stronger.
    int chooseX = gridCoord.x;
    int chooseY = gridCoord.y;
    
    if(highestScent < diffusionGrid[gridCoord.x-1, gridCoord.y])
    {
      chooseX = gridCoord.x - 1;
      chooseY = gridCoord.y;
      highestScent = diffusionGrid[gridCoord.x-1, gridCoord.y];
    }
    if(gridCoord.y > 0 && highestScent < diffusionGrid[gridCoord.x, gridCoord.y-1])
    {
      chooseX = gridCoord.x;
      chooseY = gridCoord.y-1;
      highestScent = diffusionGrid[gridCoord.x, gridCoord.y-1];
    }
    if(highestScent < diffusionGrid[gridCoord.x+1, gridCoord.y])
    {
      chooseX = gridCoord.x+1;
      chooseY = gridCoord.y;
      highestScent = diffusionGrid[gridCoord.x+1, gridCoord.y];
    }
    if(highestScent < diffusionGrid[gridCoord.x, gridCoord.y+1])
    {
      chooseX = gridCoord.x;
      chooseY = gridCoord.y+1;
      highestScent = diffusionGrid[gridCoord.x, gridCoord.y+1];
    }
    
    int foundX = chooseX;
    if(chooseX != lastTargetX)
      chooseX = lastTargetX;
    lastTargetX = chooseX;
    
    // Returns the centre of the chosen cell in this object's local axes. For example, a pursuer at
    // (4,10) whose left neighbour is strongest gets (-15, 0, -1.5).
    Vector3 retVec = new Vector3(chooseY * (cellSize * -1), 0, startXTileCenter + (foundX * cellSize));
    return retVec;
  }
   /***
    *
    * This function returns the coordinates to the center tile position of the given localPos
    *
    ***/
  GridCoord GridCellForPosition(Vector3 localPos)
  {
    // The column is the first whose right edge, -6.75 + 1.5(x+1), lies beyond z. For z = 0, x = 3
    // fails (edge -0.75) and x = 4 matches (edge 0.75).
    int xIdx = int.MaxValue;
    for(int x = 0; x < gridWidth; ++x)
    {
      if(localPos.z < (startXTileEdge + (cellSize * (x+1))))
      {
        xIdx = x;
        break;
      }
    }
    
    if(xIdx == int.MaxValue)
    {
      return new GridCoord(xIdx, int.MaxValue);
    }
    
    // The start row may be negative, but -localPos.x is at least 0, so a match is never below row
    // 0. Example: localPos.x = -10 gives 6 - 2 = 4. Rows 4 and 5 then fail (10 < 7.5, 10 < 9) and
    // row 6 matches (10 < 10.5).
    int startYIdx = (int)(-localPos.x / cellSize) - 2; //just to cut down on bounds checking
    for(int y = startYIdx; y < gridLength; ++y)
    {
      if(-localPos.x < ((y+1) * cellSize))
      {
        return new GridCoord(xIdx, y);
      }
    }
    
    return new GridCoord(int.MaxValue, int.MaxValue); // VAL OUTSIDE BOUNDS
  }
  
  void ComputeDiffusion()
  {
    // Performs one in-place sweep over columns 1–7 and rows 1–49. Cells already updated this sweep
    // (the lower row and the left column) feed later cells in the same frame. Columns 0 and 8 stay
    // at zero.
    for(int x = 1; x < (gridWidth-1); ++x)
    {
      for(int y = 1; y < gridLength; y++)
      {
        float left = diffusionGrid[x-1, y];
        float right = diffusionGrid[x+1, y];
        float up = diffusionGrid[x, y+1];
        float down = diffusionGrid[x, y-1];
        
        // Next to an edge column, the missing side takes the upper-row value so the zero edge does
        // not drain scent.
        if(x == 1)
          left = up;
        else if(x == (gridWidth - 2))
          right = up;
      
        //cheating a bit here because we don't want to diffuse toward the agent moving across the screen
        float avgPerc = 0.25f;
        // Column 4 scales by 0.12 instead of 0.25, roughly halving scent there.
        if(x == gridWidth / 2)
          avgPerc = 0.12f;
        diffusionGrid[x, y] = avgPerc * (left + right + up + down);
        
        
        if(enemyGrid[x, y] == 1)
          diffusionGrid[x,y] = 0.0f;
      }
    }
  }
  
  Color[] GetColorArray(float scentLevel, int count)
  {
    // The colour is red with green and blue set to (scent / maxScent)^0.1. Scent 1 gives about
    // 0.50 (pink), 0 gives pure red, and maxScent gives white.
    string lookupString = scentLevel.ToString("0.00000");
    if(!scentToColors.ContainsKey(lookupString))
    {
      Color[] newColorArray = new Color[count];
      Color newColor = new Color(1.0f, Mathf.Pow(scentLevel / maxScent, 0.1f), Mathf.Pow(scentLevel / maxScent, 0.1f));
      for(int i = 0; i < count; ++i)
      {
        newColorArray[i] = newColor;
      }
      scentToColors[lookupString] = newColorArray;
    }
    return scentToColors[lookupString];
  }
     
  
  public void VisualDiffusion()
  {
    if(visualizationGrid[0,0] == null)
    {
      InitVisualizationObjects();
    }
      
    for(int x = 0; x < gridWidth; ++x)
    {
      for(int y = 0; y < gridLength; ++y)
      {
        visualizationGrid[x,y].mesh.colors = GetColorArray(diffusionGrid[x, y], visualizationGrid[x,y].mesh.vertexCount);
        
        //visualizer
        CollabDiffusionVisTile visTile = visualizationGrid[x,y].gameObject.GetComponent<CollabDiffusionVisTile>();
        visTile.c = visualizationGrid[x,y].mesh.colors[0];
        visTile.x = x;
        visTile.y = y;
        visTile.scent = diffusionGrid[x,y];
      }
    }
  }
  
  void Update () {
    if(completelyDisabled)
      return;
      
    ComputeDiffusion();
    if(showVisualization)
      VisualDiffusion();
  }
}
