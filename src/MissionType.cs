/// <summary>
/// Kind of a mission. The scripts only store it on Mission and MissionComplete and never read a
/// value of it, so no value is named here.
/// </summary>
public enum MissionType
{
}
