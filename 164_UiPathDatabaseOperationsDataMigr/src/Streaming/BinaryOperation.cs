namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  /// <summary>
  /// What a <see cref="Base64Stream"/> does to its source: encode bytes to base64 text or decode it back.
  /// </summary>
  public enum BinaryOperation
  {
    Encode,
    Decode
  }
}
