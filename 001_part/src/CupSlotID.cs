/// A place in the cup: A..F are the six groups of four, G the sixteen round-of-16 places, H the
/// eight quarter-final places, I the four semi-final places, J the two finalists, K the winner.
public enum CupSlotID {
	A0, A1, A2, A3,
	B0, B1, B2, B3,
	C0, C1, C2, C3,
	D0, D1, D2, D3,
	E0, E1, E2, E3,
	F0, F1, F2, F3,
	G0, G1, G2, G3, G4, G5, G6, G7, G8, G9, G10, G11, G12, G13, G14, G15,
	H0, H1, H2, H3, H4, H5, H6, H7,
	I0, I1, I2, I3,
	J0, J1,
	K0
}
