// Stand-ins for the land-mode movement scripts (third-person user control and character, vehicle
// driving) that the Switcher turns on and off. The game only sets their enabled flag.
using UnityEngine;

public class ThirdPersonUserControl : MonoBehaviour { }

public class ThirdPersonCharacter : MonoBehaviour { }

public class DriveVehicle : MonoBehaviour { }
