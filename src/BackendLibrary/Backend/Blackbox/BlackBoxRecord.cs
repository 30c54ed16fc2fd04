/*
 * A timestamped text record that can be serialized through its two DataMember properties. The
 * timestamp comes from the server-adjusted clock, in milliseconds, when the record is created.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Blackbox
{
  [DataContract, Serializable]
  public class BlackBoxRecord
  {
    [DataMember]
    public long RecordTimestamp { get; set; }
    [DataMember]
    public String RecordContent { get; set; }

    public BlackBoxRecord(String recordContent)
    {
      RecordTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
      RecordContent = recordContent;
    }

  }
}
