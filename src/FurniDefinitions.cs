/*
 * Holds a static lookup from string ids to furniture descriptors, shared by every caller and
 * filled by CreateFurniDefinitions. Each FurniDescrClass pairs a type name, a click type, a height
 * and an obstacle flag with a FurniGrid of integer start and end offsets. A static flag makes
 * filling the table a one-time step, so callers can invoke the method repeatedly.
 */
using System.Collections.Generic;
using UnityEngine;

public class FurniDescrClass
{
 public string myType;
 public int myClickType;
 public float myHeight;
    
 public bool isObstacleOn;
    
 /// <summary>
 /// In the shown entries start is never greater than end on either axis. For example, access_1
 /// spans x -2..2 and y -1..1, a 5 by 3 block, while 0,0,0,0 has zero extent.
 /// </summary>
 public FurniGrid grid;
    
 public FurniDescrClass(string tmpMyType, int tmpMyClickType, FurniGrid tmpGrid, bool tmpIsObstacleOn, float tmpMyHeight)
 {
  this.myType = tmpMyType;
  this.myClickType = tmpMyClickType;
  this.myHeight = tmpMyHeight;
  this.grid = tmpGrid;
  this.isObstacleOn = tmpIsObstacleOn;
 }
}

public class FurniGrid
{
 public int posStartX;
 public int posStartY;
 public int posEndX;
 public int posEndY;

 public FurniGrid(int tPosStartX, int tPosStartY, int tPosEndX, int tPosEndY)
 {
  this.posStartX = tPosStartX;
  this.posStartY = tPosStartY;
  this.posEndX = tPosEndX;
  this.posEndY = tPosEndY;
 }
}

public class FurniDefinitions : MonoBehaviour {

 /// <summary>
 /// Static, so a single table is shared across the whole run and stays empty until
 /// CreateFurniDefinitions is called.
 /// </summary>
 static public Dictionary<string, FurniDescrClass> myFurniDefinitions = new Dictionary<string, FurniDescrClass>();

 static private bool areDefinitionsAlreadySetUp = false;

 static public void CreateFurniDefinitions()
 {
  print("STATS !!!!!");
  // Dictionary.Add throws on a duplicate key, so this flag keeps a second call from adding the
  // same ids again.
  if(areDefinitionsAlreadySetUp == false)
  {
   myFurniDefinitions.Add("access_1",       new FurniDescrClass("access", 0, new FurniGrid(-2, -1,  2, 1), true, 0f));
   myFurniDefinitions.Add("access_2",       new FurniDescrClass("access", 0, new FurniGrid(-2,  0,  1, 2), true, 0f));

   myFurniDefinitions.Add("table_1",        new FurniDescrClass("table", 0, new FurniGrid(0, 0, 0, 0), true, 1.022f));
   myFurniDefinitions.Add("table_2",        new FurniDescrClass("table", 0, new FurniGrid(0, 0, 0, 0), true, 1.022f));
   myFurniDefinitions.Add("table_3",        new FurniDescrClass("table", 0, new FurniGrid(-2, 0, 2, 0), true, 1.022f));
   myFurniDefinitions.Add("table_4",        new FurniDescrClass("table", 0, new FurniGrid(0, 0, 0, 0), true, 1.022f));

   myFurniDefinitions.Add("tableSmall_1",   new FurniDescrClass("tableSmall", 0, new FurniGrid(-1, 0, 1, 0), true, 0.73f));

   myFurniDefinitions.Add("chair_1",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_2",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_3",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_4",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_5",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_6",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_7",        new FurniDescrClass("chair", 2, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_8",        new FurniDescrClass("chair", 0, new FurniGrid(0,0,0,0), false, 0f));
   myFurniDefinitions.Add("chair_9",        new FurniDescrClass("chair", 2, new FurniGrid(-1, 0, 1, 0), false, 0f));

   myFurniDefinitions.Add("decor_1",        new FurniDescrClass("decor", 0, new FurniGrid(0,0,0,0), false, 0f));
  }
  // Set after the block on every call, which makes each later call skip the additions.
  areDefinitionsAlreadySetUp = true;
 }
}
