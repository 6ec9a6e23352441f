/*
 * Protocol Buffers contracts for a saved ladder project: each placed element with its type id,
 * state, texts and grid position, plus the variable list and a control sum.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Configuration {
	[ProtoContract]
	public class LadderProjectElement {
		[ProtoMember(1)] public int TypeId { get; set; }
		[ProtoMember(2)] public int State { get; set; }
		[ProtoMember(3)] public string Name { get; set; }
		[ProtoMember(4)] public string Signal { get; set; }
		[ProtoMember(5)] public int Row { get; set; }
		[ProtoMember(6)] public int Column { get; set; }
	}

	[ProtoContract]
	public class LadderProject {
		/// <summary>
		/// Members are identified on the wire by their ProtoMember numbers, not declaration order,
		/// so ControlSum keeps tag 3 despite appearing first.
		/// </summary>
		[ProtoMember(3)] public uint ControlSum { get; set; }
		[ProtoMember(1)] public LadderProjectVariable[] Variables { get; set; }
		[ProtoMember(2)] public LadderProjectElement[] Elements { get; set; }

		public LadderProject(IEnumerable<LadderProjectElement> elements, IEnumerable<LadderProjectVariable> variables) {
			Variables = variables.ToArray();
			Elements = elements.ToArray();
		}

		/// <summary>
		/// Lets the serializer create an instance before it fills the properties.
		/// </summary>
		public LadderProject() {
		}
	}
}
