using System.IO;

/// Data that SaveSystem writes as one save: its bytes, and a notice once they are stored.
public interface ISavable {
	byte[] Serialise();
	void Serialise(BinaryWriter bw);
	void OnSaved();
}
