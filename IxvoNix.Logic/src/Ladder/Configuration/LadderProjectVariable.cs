/*
 * Protocol Buffers record of one project variable: its name, type, value text and value kind.
 */
using ProtoBuf;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Ladder.Configuration {

	[ProtoContract]
	public class LadderProjectVariable {
		[ProtoMember(1)] public string Name { get; set; }
		[ProtoMember(2)] public string Type { get; set; }
		[ProtoMember(3)] public string Value { get; set; }
		[ProtoMember(4)] public SetValueType ValueType { get; set; }
	}
}
