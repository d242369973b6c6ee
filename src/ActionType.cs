/// <summary>
/// Action kinds with explicit, non-contiguous values: Undefined is 0, CheckFiles is 3, then
/// UploadSave through SendFile run from 10 to 13.
/// </summary>
public enum ActionType
{
  Undefined = 0,
  CheckFiles = 3,
  UploadSave = 10,
  DownloadSave = 11,
  SyncPoints = 12,
  SendFile = 13,
}
