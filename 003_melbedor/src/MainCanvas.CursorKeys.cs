internal partial class MainCanvas : CanvasEx {

	/// <summary>
	/// Runs one input step for the cell cursor and returns 1 on confirm (key slot 4 at state 1 or a
	/// left click), -1 on cancel (key slot 5 at state 1 or m_iMouseR equal to 1) and 0 otherwise.
	/// ms scales how far a held key moves. While m_sba[5] is below 2 the keys move the cell indices
	/// m_swa[4]/m_swa[5] and scroll the view; otherwise they move m_la[17]/m_la[18] along the
	/// vector from get3DVY/get3DVX. Both paths then recompute the derived positions and handle
	/// drag, wheel and rail speed, setting m_bRepaint whenever something changes.
	/// </summary>
	public int checkCursorKeyM(int ms) {
		int moveRight; int moveLeft; int moveDown; int moveUp; int unit; int deltaX;
		int deltaY; int dirX; int dirY; int scale; int topMargin; int dragY; int dragX;
		// Step size for a held key. m_swa[2] 16 with m_sba[23] 1 gives keyStep 32.
		int railIndex; int result; int keyStep = this.m_swa[2] * (this.m_sba[23] + 1);
		moveUp = 0;
		// A state of exactly 1 moves one cell. Otherwise, once m_swaKey[0] reaches 160, the move
		// grows with ms: keyStep 32 and ms 48 give 32*48/384 = 4 cells.
		if (CanvasEx.m_sbaKey[0] == 1) {
			moveUp = 1;
		} else if (CanvasEx.m_swaKey[0] >= 160) {
			moveUp = keyStep * ms / 384;
		}
		// Bit 2 of the key state forces at least one cell when the timed step rounds down to 0.
		// For example, keyStep 8 and ms 20 give 0, which this raises to 1.
		moveUp = ((int)(moveUp > ((int)(CanvasEx.m_sbaKey[0] & 2)) / 2 ? moveUp : ((int)((int)(CanvasEx.m_sbaKey[0] & 2)) / 2)));
		// Caps the step so that m_swa[4] can reach at most m_swa[0]-1. The next three caps match
		// this one, so a cursor that starts inside 0..m_swa[0]-1 and 0..m_swa[1]-1 stays there
		// under key moves.
		moveUp = ((int)(moveUp < this.m_swa[0] - this.m_swa[4] - 1 ? moveUp : this.m_swa[0] - this.m_swa[4] - 1));
		moveDown = 0;
		if (CanvasEx.m_sbaKey[1] == 1) {
			moveDown = 1;
		} else if (CanvasEx.m_swaKey[1] >= 160) {
			moveDown = keyStep * ms / 384;
		}
		moveDown = ((int)(moveDown > ((int)(CanvasEx.m_sbaKey[1] & 2)) / 2 ? moveDown : ((int)((int)(CanvasEx.m_sbaKey[1] & 2)) / 2)));
		moveDown = ((int)(moveDown < this.m_swa[4] ? moveDown : this.m_swa[4]));
		moveLeft = 0;
		if (CanvasEx.m_sbaKey[2] == 1) {
			moveLeft = 1;
		} else if (CanvasEx.m_swaKey[2] >= 160) {
			moveLeft = keyStep * ms / 384;
		}
		moveLeft = ((int)(moveLeft > ((int)(CanvasEx.m_sbaKey[2] & 2)) / 2 ? moveLeft : ((int)((int)(CanvasEx.m_sbaKey[2] & 2)) / 2)));
		moveLeft = ((int)(moveLeft < this.m_swa[5] ? moveLeft : this.m_swa[5]));
		moveRight = 0;
		if (CanvasEx.m_sbaKey[3] == 1) {
			moveRight = 1;
		} else if (CanvasEx.m_swaKey[3] >= 160) {
			moveRight = keyStep * ms / 384;
		}
		moveRight = ((int)(moveRight > ((int)(CanvasEx.m_sbaKey[3] & 2)) / 2 ? moveRight : ((int)((int)(CanvasEx.m_sbaKey[3] & 2)) / 2)));
		moveRight = ((int)(moveRight < this.m_swa[1] - this.m_swa[5] - 1 ? moveRight : this.m_swa[1] - this.m_swa[5] - 1));
		if (this.m_sba[5] < 2) {
			if (moveUp > 0) {
				this.m_swa[4] = (short) (this.m_swa[4] + moveUp);
				// Scrolls only when the cursor's screen Y enters the band of one font height plus
				// one block at the bottom edge. The offset m_sdwa[15] moves by the same number of
				// cells times the per-cell unit m_swa[6].
				if (this.getCursorY(this.m_swa[4]) >= this.getHeight() - this.getFontSize() - this.m_iBlockSize) {
					this.m_sdwa[15] = this.m_sdwa[15] + moveUp * this.m_swa[6];
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (moveDown > 0) {
				this.m_swa[4] = (short) (this.m_swa[4] - moveDown);
				// Margin is (m_sba[4]&3) times two font heights. A value of 2 with font 12 gives
				// 48, so scrolling starts below screen Y 60.
				topMargin = this.m_sba[4] & 3;
				topMargin = topMargin * ((int)(this.getFontSize() * 2));
				if (this.getCursorY(this.m_swa[4]) < topMargin + this.getFontSize()) {
					this.m_sdwa[15] = this.m_sdwa[15] - moveDown * this.m_swa[6];
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (moveLeft > 0) {
				this.m_swa[5] = (short) (this.m_swa[5] - moveLeft);
				// The left edge band is one block wide. The right check below uses two blocks from
				// the right edge.
				if (this.getCursorX(this.m_swa[5]) < this.m_iBlockSize) {
					this.m_sdwa[16] = this.m_sdwa[16] - moveLeft * this.m_swa[6];
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (moveRight > 0) {
				this.m_swa[5] = (short) (this.m_swa[5] + moveRight);
				if (this.getCursorX(this.m_swa[5]) > this.getWidth() - ((int)(this.m_iBlockSize * 2))) {
					this.m_sdwa[16] = this.m_sdwa[16] + moveRight * this.m_swa[6];
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (this.m_bMouseMove != 0) {
				if (this.m_sba[5] < 2) {
					this.m_bMouseMove = (byte) 0;
					// The mouse Y is mirrored against the canvas height before conversion, so
					// mouse row 0 maps to getHeight()-1. Unlike the key path, the resulting cell
					// is clamped to 0..Map.m_my and 0..Map.m_mx.
					this.m_swa[4] = (short) this.getMYfromSY(this.getHeight() - TUBase.m_iMouseY - 1);
					this.m_swa[5] = (short) this.getMXfromSX(TUBase.m_iMouseX);
					short clampedY; short clampedX; int limitedY; int limitedX;
					clampedY = (short)(this.m_swa[4] > 0 ? this.m_swa[4] : 0);
					this.m_swa[4] = clampedY;
					clampedX = (short)(this.m_swa[5] > 0 ? this.m_swa[5] : 0);
					this.m_swa[5] = clampedX;
					limitedY = (int)(this.m_swa[4] < (short) Map.m_my ? this.m_swa[4] : Map.m_my);
					this.m_swa[4] = (short)limitedY;
					limitedX = (int)(this.m_swa[5] < (short) Map.m_mx ? this.m_swa[5] : Map.m_mx);
					this.m_swa[5] = (short)limitedX;
				}
				this.m_bRepaint = (byte) 1;
			}
			// m_la holds the cursor centre in thousandths. Cell 3 with m_swa[6] 10 gives 3*10*1000
			// + 10*500 = 35000, and the target copy m_la[17] is set equal to it.
			this.m_la[15] = ((long) this.m_swa[4]) * ((long) this.m_swa[6]) * 1000L + this.m_swa[6] * 500;
			this.m_la[17] = this.m_la[15];
			this.m_la[16] = ((long) this.m_swa[5]) * ((long) this.m_swa[6]) * 1000L + this.m_swa[6] * 500;
			this.m_la[18] = this.m_la[16];
			// The same centre without the factor 1000: 3*10 + 10/2 = 35.
			this.m_sdwa[13] = ((int)(this.m_swa[4] * this.m_swa[6] + this.m_swa[6] / 2));
			this.m_sdwa[14] = ((int)(this.m_swa[5] * this.m_swa[6] + this.m_swa[6] / 2));
		} else {
			deltaY = 0;
			deltaX = 0;
			// One cell in the m_la scale, e.g. m_swa[6] 10 gives 10000. The view vector is scaled
			// so that each key press contributes about one cell.
			unit = ((int)(this.m_swa[6] * 1000));
			scale = unit;
			dirY = ((int)((double) scale * this.get3DVY()));
			dirX = ((int)((double) scale * this.get3DVX()));
			// Slot 0 moves against the view vector and slot 1 along it. Slots 2 and 3 use the
			// perpendicular (-dirX, dirY) and its negation. Keys held together add up, so 0 and 1
			// cancel out.
			if ((CanvasEx.m_sbaKey[0] & 3) != 0) {
				deltaY = deltaY + -dirY;
				deltaX = deltaX + -dirX;
			}
			if ((CanvasEx.m_sbaKey[1] & 3) != 0) {
				deltaY = deltaY + dirY;
				deltaX = deltaX + dirX;
			}
			if ((CanvasEx.m_sbaKey[2] & 3) != 0) {
				deltaY = deltaY + -dirX;
				deltaX = deltaX + dirY;
			}
			if ((CanvasEx.m_sbaKey[3] & 3) != 0) {
				deltaY = deltaY + dirX;
				deltaX = deltaX + -dirY;
			}
			// Without a rail type, slots 6 and 7 change m_iVA in steps of 100. With one, the same
			// keys adjust the rail speed further down instead.
			if ((CanvasEx.m_sbaKey[6] & 3) != 0 && this.m_bRailTyp == 0) {
				this.m_iVA = this.m_iVA + 100;
				this.m_bRepaint = (byte) 1;
			}
			if ((CanvasEx.m_sbaKey[7] & 3) != 0 && this.m_bRailTyp == 0) {
				// Lowers only while above 100, so a value that starts positive stays positive: 101
				// becomes 1 and then stops.
				if (this.m_iVA > 100) {
					this.m_iVA = this.m_iVA - 100;
				}
				this.m_bRepaint = (byte) 1;
			}
			if (deltaY != 0 || deltaX != 0) {
				unit = ((int)(this.m_swa[6] * 1000));
				this.m_la[17] = this.m_la[17] + deltaY;
				this.m_la[18] = this.m_la[18] + deltaX;
				// Snaps to the nearest cell centre below. With unit 10000, 27000 becomes 25000. C#
				// division truncates toward zero, so -3000 becomes 5000 rather than a negative
				// centre.
				this.m_la[17] = this.m_la[17] / unit * unit + unit / 2;
				this.m_la[18] = this.m_la[18] / unit * unit + unit / 2;
				long limitY; long limitX; long floorY; long floorX;
				// The upper limit Map.m_my*unit is itself a multiple of unit, not a cell centre.
				// The floor of 0 runs after it.
				limitY = (long)(this.m_la[17] < Map.m_my * unit ? this.m_la[17] : Map.m_my * unit);
				this.m_la[17] = limitY;
				limitX = (long)(this.m_la[18] < Map.m_mx * unit ? this.m_la[18] : Map.m_mx * unit);
				this.m_la[18] = limitX;
				floorY = (long)(this.m_la[17] > 0L ? this.m_la[17] : 0L);
				this.m_la[17] = floorY;
				floorX = (long)(this.m_la[18] > 0L ? this.m_la[18] : 0L);
				this.m_la[18] = floorX;
				// The clamped target becomes the current position. The scroll offsets, cell
				// indices and grid point below are all recomputed from it.
				this.m_la[15] = this.m_la[17];
				this.m_la[16] = this.m_la[18];
				this.m_sdwa[15] = ((int)(this.m_la[15] / 1000L));
				this.m_sdwa[16] = ((int)(this.m_la[16] / 1000L));
				this.m_swa[4] = (short)((int)(this.m_la[15] / this.m_swa[6] / 1000L));
				this.m_swa[5] = (short)((int)(this.m_la[16] / this.m_swa[6] / 1000L));
				// Rounds to the nearest multiple of m_swa[7]. 35000 with m_swa[7] 4 gives
				// (35+2)/4*4 = 36.
				this.m_sdwa[13] = ((int)((this.m_la[15] / 1000L + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7]));
				this.m_sdwa[14] = ((int)((this.m_la[16] / 1000L + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7]));
				// Height at the new cell, scaled by m_swa[6]*10 and floored at 0.
				this.m_lMCZ = Map.getZ((int) this.m_swa[4], (int) this.m_swa[5]) * this.m_swa[6] * 10;
				long floorZ;
				floorZ = (long)(this.m_lMCZ > 0L ? this.m_lMCZ : 0L);
				this.m_lMCZ = floorZ;
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (this.m_bMouseMove != 0) {
				this.m_bRepaint = (byte) 1;
			}
		}
		// A left drag (m_iMouseL above 1) on the cursor map in the cell mode sets the scroll
		// offset directly from the press point m_iMouseLRCY/m_iMouseLRCX.
		if (TUBase.m_iMouseL > 1 && this.m_bCursorMap != 0 && this.m_sba[5] < 2) {
			// A negative GetKeyState(16) means virtual key 16, Shift in Win32, is held. The drag
			// then moves five times as far.
			if (Module1.GetKeyState(16) < 0) {
				// The Y term is mouse minus press point and the X term is press point minus mouse.
				// A 32 pixel drag with m_swa[6] 10 and m_iBlockSize 16 shifts the offset by 20.
				dragY = ((int)(this.m_iMouseLRCY + (TUBase.m_iMouseY - this.m_iMouseLY) * 5 * this.m_swa[6] / this.m_iBlockSize));
				dragX = ((int)(this.m_iMouseLRCX + (this.m_iMouseLX - TUBase.m_iMouseX) * 5 * this.m_swa[6] / this.m_iBlockSize));
			} else {
				dragY = ((int)(this.m_iMouseLRCY + (TUBase.m_iMouseY - this.m_iMouseLY) * this.m_swa[6] / this.m_iBlockSize));
				dragX = ((int)(this.m_iMouseLRCX + (this.m_iMouseLX - TUBase.m_iMouseX) * this.m_swa[6] / this.m_iBlockSize));
			}
			// Repaints only when the offset actually changes, so a held button at rest costs
			// nothing.
			if (this.m_sdwa[15] != dragY || this.m_sdwa[16] != dragX) {
				this.m_sdwa[15] = dragY;
				this.m_sdwa[16] = dragX;
				this.m_bRepaint = (byte) 1;
			}
		}
		// Uses up one wheel notch per pass while Shift is not held. With Shift held, m_iMouseWheel
		// is left unchanged.
		while (this.m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0) {
			this.m_iMouseWheel = this.m_iMouseWheel - 1;
			// The step is m_swa[2]/8+1, e.g. 24 gives 4. The && operands run left to right: in
			// cell mode renewBlockSize is called again while it returns 0, but with m_sba[5] at 2
			// or more it is called once per notch.
			while (this.m_swa[2] > 3 && this.renewBlockSize(-(this.m_swa[2] / 8 + 1)) == 0 && this.m_sba[5] < 2) {
			}
			this.m_bRepaint = (byte) 1;
		}
		while (this.m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0) {
			this.m_iMouseWheel = this.m_iMouseWheel + 1;
			while (this.renewBlockSize(this.m_swa[2] / 8 + 1) == 0 && this.m_sba[5] < 2) {
			}
			this.m_bRepaint = (byte) 1;
		}
		// Stores the map height at the rounded grid point m_sdwa[13]/m_sdwa[14] for use by other
		// code.
		this.m_sdwa[12] = ((int)(double) Map.getZ_RYX(this.m_sdwa[13], this.m_sdwa[14]));
		// With a rail type set, slots 6 and 7 step the rail speed by -1 and +1 instead of m_iVA.
		if (this.m_bRailTyp != 0) {
			if ((CanvasEx.m_sbaKey[6] & 3) != 0) {
				this.addRailSpd(-1);
				this.m_bRepaint = (byte) 1;
			}
			if ((CanvasEx.m_sbaKey[7] & 3) != 0) {
				this.addRailSpd(1);
				this.m_bRepaint = (byte) 1;
			}
			// A click on item 0 or 1 of the rail window changes the speed and returns 0 at once,
			// so that click is not also taken as a confirm below.
			if (this.isMouseClickL() != 0) {
				railIndex = ((int) TUWnd2.searchTextIndex(this.m_iWndRailTyp, TUBase.m_iMouseY, TUBase.m_iMouseX));
				if (railIndex == 0) {
					this.addRailSpd(-1);
					this.m_bRepaint = (byte) 1;
					return 0;
				}
				if (railIndex == 1) {
					this.addRailSpd(1);
					this.m_bRepaint = (byte) 1;
					return 0;
				}
			}
		}
		// Confirm is checked before cancel, so if both hold in the same step, 1 wins.
		if (CanvasEx.m_sbaKey[4] == 1 || this.isMouseClickL() != 0) {
			this.m_iMsgWait = 0;
			result = 1;
		} else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1) {
			this.m_iMsgWait = 0;
			result = -1;
		} else {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same contract as checkCursorKeyM, but the cursor moves on the grid of m_swa[7] units held in
	/// m_sdwa[13]/m_sdwa[14]. It is bounded by Map.getRYMax/getRXMax, and the cell indices
	/// m_swa[4]/m_swa[5] are derived from it rather than driving it.
	/// </summary>
	public int checkCursorKeyR(int ms) {
		int scale; int stepX; int stepY; int unit; int moveRight; int moveLeft; int moveDown; int moveUp;
		int deltaX; int deltaY; int dirX; int dirY; int topMargin; int mouseRY; int mouseRX; int snap;
		int dragY; int dragX; int railIndex; int result; int keyStep = this.m_swa[2] * (this.m_sba[23] + 1);
		moveUp = 0;
		if (CanvasEx.m_sbaKey[0] == 1) {
			moveUp = 1;
		} else if (CanvasEx.m_swaKey[0] >= 160) {
			moveUp = keyStep * ms / 384;
		}
		// Unlike checkCursorKeyM, the counts are not capped here. Each move is capped below
		// against the distance left to 0 or to the map maximum.
		moveUp = ((int)(moveUp > ((int)(CanvasEx.m_sbaKey[0] & 2)) / 2 ? moveUp : ((int)((int)(CanvasEx.m_sbaKey[0] & 2)) / 2)));
		moveDown = 0;
		if (CanvasEx.m_sbaKey[1] == 1) {
			moveDown = 1;
		} else if (CanvasEx.m_swaKey[1] >= 160) {
			moveDown = keyStep * ms / 384;
		}
		moveDown = ((int)(moveDown > ((int)(CanvasEx.m_sbaKey[1] & 2)) / 2 ? moveDown : ((int)((int)(CanvasEx.m_sbaKey[1] & 2)) / 2)));
		moveLeft = 0;
		if (CanvasEx.m_sbaKey[2] == 1) {
			moveLeft = 1;
		} else if (CanvasEx.m_swaKey[2] >= 160) {
			moveLeft = keyStep * ms / 384;
		}
		moveLeft = ((int)(moveLeft > ((int)(CanvasEx.m_sbaKey[2] & 2)) / 2 ? moveLeft : ((int)((int)(CanvasEx.m_sbaKey[2] & 2)) / 2)));
		moveRight = 0;
		if (CanvasEx.m_sbaKey[3] == 1) {
			moveRight = 1;
		} else if (CanvasEx.m_swaKey[3] >= 160) {
			moveRight = keyStep * ms / 384;
		}
		moveRight = ((int)(moveRight > ((int)(CanvasEx.m_sbaKey[3] & 2)) / 2 ? moveRight : ((int)((int)(CanvasEx.m_sbaKey[3] & 2)) / 2)));
		if (this.m_sba[5] < 2) {
			stepY = 0;
			stepX = 0;
			// A step is the count times m_swa[7], cut to the room left. With m_swa[7] 4, RYMax 100
			// and m_sdwa[13] 96, three cells give 12, which is cut to 4.
			if (moveUp > 0 && this.m_sdwa[13] < Map.getRYMax()) {
				stepY = moveUp * ((int)(this.m_swa[7]));
				stepY = ((int)(stepY < Map.getRYMax() - this.m_sdwa[13] ? stepY : Map.getRYMax() - this.m_sdwa[13]));
				this.m_sdwa[13] = this.m_sdwa[13] + stepY;
				// The scroll offset moves by the same step in grid units, with no m_swa[6] factor.
				if (this.getSYfromRY(this.m_sdwa[13]) >= this.getHeight() - this.getFontSize() - this.m_iBlockSize) {
					this.m_sdwa[15] = this.m_sdwa[15] + stepY;
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (moveDown > 0 && this.m_sdwa[13] > 0) {
				stepY = moveDown * ((int)(this.m_swa[7]));
				stepY = ((int)(stepY < this.m_sdwa[13] ? stepY : this.m_sdwa[13]));
				stepY = -stepY;
				this.m_sdwa[13] = this.m_sdwa[13] + stepY;
				topMargin = this.m_sba[4] & 3;
				// This margin is 13/12 of the one in checkCursorKeyM. A value of 2 with font 12
				// gives 2*312/12 = 52 instead of 48.
				topMargin = ((int)(topMargin * (this.getFontSize() * 2 * 13)));
				topMargin = ((int)(topMargin / 12));
				if (this.getSYfromRY(this.m_sdwa[13]) < topMargin + this.getFontSize()) {
					this.m_sdwa[15] = this.m_sdwa[15] + stepY;
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (moveLeft > 0 && this.m_sdwa[14] > 0) {
				stepX = moveLeft * ((int)(this.m_swa[7]));
				stepX = ((int)(stepX < this.m_sdwa[14] ? stepX : this.m_sdwa[14]));
				stepX = -stepX;
				this.m_sdwa[14] = this.m_sdwa[14] + stepX;
				if (this.getSXfromRX(this.m_sdwa[14]) < this.m_iBlockSize) {
					this.m_sdwa[16] = this.m_sdwa[16] + stepX;
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (moveRight > 0 && this.m_sdwa[14] < Map.getRXMax()) {
				stepX = moveRight * ((int)(this.m_swa[7]));
				stepX = ((int)(stepX < Map.getRXMax() - this.m_sdwa[14] ? stepX : Map.getRXMax() - this.m_sdwa[14]));
				this.m_sdwa[14] = this.m_sdwa[14] + stepX;
				if (this.getSXfromRX(this.m_sdwa[14]) > this.getWidth() - ((int)(this.m_iBlockSize * 2))) {
					this.m_sdwa[16] = this.m_sdwa[16] + stepX;
				}
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (this.m_bMouseMove != 0) {
				if (this.m_sba[5] < 2) {
					this.m_bMouseMove = (byte) 0;
					mouseRY = this.getRYfromSY(this.getHeight() - TUBase.m_iMouseY - 1);
					mouseRX = this.getRXfromSX(TUBase.m_iMouseX);
					// Rounds the mouse position to the nearest multiple of m_swa[7] before
					// clamping. 37 with m_swa[7] 4 gives 36.
					this.m_sdwa[13] = (mouseRY + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7];
					this.m_sdwa[14] = (mouseRX + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7];
					int clampedY; int clampedX; int limitedY; int limitedX;
					clampedY = ((int)(this.m_sdwa[13] > 0 ? this.m_sdwa[13] : 0));
					this.m_sdwa[13] = clampedY;
					clampedX = ((int)(this.m_sdwa[14] > 0 ? this.m_sdwa[14] : 0));
					this.m_sdwa[14] = clampedX;
					limitedY = ((int)(this.m_sdwa[13] < Map.getRYMax() ? this.m_sdwa[13] : Map.getRYMax()));
					this.m_sdwa[13] = limitedY;
					limitedX = ((int)(this.m_sdwa[14] < Map.getRXMax() ? this.m_sdwa[14] : Map.getRXMax()));
					this.m_sdwa[14] = limitedX;
				}
				this.m_bRepaint = (byte) 1;
			}
			// Cell indices follow the grid point, e.g. 36 with m_swa[6] 10 gives 3.
			this.m_swa[4] = (short) (this.m_sdwa[13] / this.m_swa[6]);
			this.m_swa[5] = (short) (this.m_sdwa[14] / this.m_swa[6]);
			// m_la is rewritten only when a key step was applied. It is set to the cell's lower
			// corner, without the half cell that checkCursorKeyM adds.
			if (stepY != 0 || stepX != 0) {
				this.m_la[15] = ((long) this.m_swa[4]) * ((long) this.m_swa[6]) * 1000L;
				this.m_la[17] = this.m_la[15];
				this.m_la[16] = ((long) this.m_swa[5]) * ((long) this.m_swa[6]) * 1000L;
				this.m_la[18] = this.m_la[16];
			}
		} else {
			deltaY = 0;
			deltaX = 0;
			// Here one step is m_swa[7]*1000, while the clamp and cell index below still use
			// m_swa[6].
			unit = ((int)(this.m_swa[7] * 1000));
			scale = unit;
			dirY = ((int)((double) scale * this.get3DVY()));
			dirX = ((int)((double) scale * this.get3DVX()));
			if ((CanvasEx.m_sbaKey[0] & 3) != 0) {
				deltaY = deltaY + -dirY;
				deltaX = deltaX + -dirX;
			}
			if ((CanvasEx.m_sbaKey[1] & 3) != 0) {
				deltaY = deltaY + dirY;
				deltaX = deltaX + dirX;
			}
			if ((CanvasEx.m_sbaKey[2] & 3) != 0) {
				deltaY = deltaY + -dirX;
				deltaX = deltaX + dirY;
			}
			if ((CanvasEx.m_sbaKey[3] & 3) != 0) {
				deltaY = deltaY + dirX;
				deltaX = deltaX + -dirY;
			}
			if ((CanvasEx.m_sbaKey[6] & 3) != 0 && this.m_bRailTyp == 0) {
				this.m_iVA = this.m_iVA + 100;
				this.m_bRepaint = (byte) 1;
			}
			if ((CanvasEx.m_sbaKey[7] & 3) != 0 && this.m_bRailTyp == 0) {
				if (this.m_iVA > 100) {
					this.m_iVA = this.m_iVA - 100;
				}
				this.m_bRepaint = (byte) 1;
			}
			if (deltaY != 0 || deltaX != 0) {
				// Truncates to a multiple of unit before adding the move, so the result is not
				// centred as in checkCursorKeyM. 27000 with unit 4000 becomes 24000.
				this.m_la[17] = this.m_la[17] / unit * unit;
				this.m_la[18] = this.m_la[18] / unit * unit;
				this.m_la[17] = this.m_la[17] + deltaY;
				this.m_la[18] = this.m_la[18] + deltaX;
				// Snaps the result back onto the m_swa[7] grid when m_sba[5] is exactly 2 and
				// m_swa[3] is a multiple of 90.
				if (this.m_sba[5] == 2 && this.m_swa[3] % 90 == 0) {
					snap = ((int)(this.m_swa[7] * 1000));
					this.m_la[17] = this.m_la[17] / snap;
					this.m_la[17] = this.m_la[17] * snap;
					this.m_la[18] = this.m_la[18] / snap;
					this.m_la[18] = this.m_la[18] * snap;
				}
				long limitY; long limitX; long floorY; long floorX;
				// The upper limit here is Map size * m_swa[6] * 1000.
				limitY = (long)(this.m_la[17] < Map.m_my * this.m_swa[6] * 1000L ? this.m_la[17] : Map.m_my * this.m_swa[6] * 1000L);
				this.m_la[17] = limitY;
				limitX = (long)(this.m_la[18] < Map.m_mx * this.m_swa[6] * 1000L ? this.m_la[18] : Map.m_mx * this.m_swa[6] * 1000L);
				this.m_la[18] = limitX;
				floorY = (long)(this.m_la[17] > 0L ? this.m_la[17] : 0L);
				this.m_la[17] = floorY;
				floorX = (long)(this.m_la[18] > 0L ? this.m_la[18] : 0L);
				this.m_la[18] = floorX;
				this.m_la[15] = this.m_la[17];
				this.m_la[16] = this.m_la[18];
				this.m_sdwa[15] = ((int)(this.m_la[15] / 1000L));
				this.m_sdwa[16] = ((int)(this.m_la[16] / 1000L));
				// The cell index divides by m_swa[6]*1000, so for 24000 with m_swa[6] 10 it is 2.
				// The grid point uses m_swa[7] rounding, as in checkCursorKeyM.
				this.m_swa[4] = (short)((int)(this.m_la[15] / this.m_swa[6] / 1000L));
				this.m_swa[5] = (short)((int)(this.m_la[16] / this.m_swa[6] / 1000L));
				this.m_sdwa[13] = ((int)((this.m_la[15] / 1000L + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7]));
				this.m_sdwa[14] = ((int)((this.m_la[16] / 1000L + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7]));
				this.m_lMCZ = Map.getZ((int) this.m_swa[4], (int) this.m_swa[5]) * this.m_swa[6] * 10;
				long floorZ;
				floorZ = (long)(this.m_lMCZ > 0L ? this.m_lMCZ : 0L);
				this.m_lMCZ = floorZ;
				this.m_iMsgWait = 0;
				this.m_bRepaint = (byte) 1;
			}
			if (this.m_bMouseMove != 0) {
				this.m_bRepaint = (byte) 1;
			}
			if (this.m_sba[5] < 2) {
				long lowY; long lowX; long highY; long highX;
				lowY = (long)(0L > this.m_la[15] ? 0L : this.m_la[15]);
				this.m_la[15] = lowY;
				lowX = (long)(0L > this.m_la[16] ? 0L : this.m_la[16]);
				this.m_la[16] = lowX;
				highY = (long)((long) this.m_swa[0] * ((long) this.m_swa[6]) * 1000L - 1L < this.m_la[15] ? ((long) this.m_swa[0] * ((long) this.m_swa[6]) * 1000L - 1L) : this.m_la[15]);
				this.m_la[15] = highY;
				highX = (long)((long) this.m_swa[1] * ((long) this.m_swa[6]) * 1000L - 1L < this.m_la[16] ? ((long) this.m_swa[1] * ((long) this.m_swa[6]) * 1000L - 1L) : this.m_la[16]);
				this.m_la[16] = highX;
				this.m_swa[4] = (short)((int)(this.m_la[15] / this.m_swa[6] / 1000L));
				this.m_swa[5] = (short)((int)(this.m_la[16] / this.m_swa[6] / 1000L));
				this.m_sdwa[13] = ((int)((this.m_la[15] / 1000L + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7]));
				this.m_sdwa[14] = ((int)((this.m_la[16] / 1000L + this.m_swa[7] / 2) / this.m_swa[7] * this.m_swa[7]));
			}
		}
		// Drag, wheel, height and rail handling below match checkCursorKeyM step for step.
		if (TUBase.m_iMouseL > 1 && this.m_bCursorMap != 0 && this.m_sba[5] < 2) {
			if (Module1.GetKeyState(16) < 0) {
				dragY = ((int)(this.m_iMouseLRCY + (TUBase.m_iMouseY - this.m_iMouseLY) * 5 * this.m_swa[6] / this.m_iBlockSize));
				dragX = ((int)(this.m_iMouseLRCX + (this.m_iMouseLX - TUBase.m_iMouseX) * 5 * this.m_swa[6] / this.m_iBlockSize));
			} else {
				dragY = ((int)(this.m_iMouseLRCY + (TUBase.m_iMouseY - this.m_iMouseLY) * this.m_swa[6] / this.m_iBlockSize));
				dragX = ((int)(this.m_iMouseLRCX + (this.m_iMouseLX - TUBase.m_iMouseX) * this.m_swa[6] / this.m_iBlockSize));
			}
			if (this.m_sdwa[15] != dragY || this.m_sdwa[16] != dragX) {
				this.m_sdwa[15] = dragY;
				this.m_sdwa[16] = dragX;
				this.m_bRepaint = (byte) 1;
			}
		}
		while (this.m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0) {
			this.m_iMouseWheel = this.m_iMouseWheel - 1;
			while (this.m_swa[2] > 3 && this.renewBlockSize(-(this.m_swa[2] / 8 + 1)) == 0 && this.m_sba[5] < 2) {
			}
			this.m_bRepaint = (byte) 1;
		}
		while (this.m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0) {
			this.m_iMouseWheel = this.m_iMouseWheel + 1;
			while (this.renewBlockSize(this.m_swa[2] / 8 + 1) == 0 && this.m_sba[5] < 2) {
			}
			this.m_bRepaint = (byte) 1;
		}
		this.m_sdwa[12] = ((int)(double) Map.getZ_RYX(this.m_sdwa[13], this.m_sdwa[14]));
		if (this.m_bRailTyp != 0) {
			if ((CanvasEx.m_sbaKey[6] & 3) != 0) {
				this.addRailSpd(-1);
				this.m_bRepaint = (byte) 1;
			}
			if ((CanvasEx.m_sbaKey[7] & 3) != 0) {
				this.addRailSpd(1);
				this.m_bRepaint = (byte) 1;
			}
			if (this.isMouseClickL() != 0) {
				railIndex = ((int) TUWnd2.searchTextIndex(this.m_iWndRailTyp, TUBase.m_iMouseY, TUBase.m_iMouseX));
				if (railIndex == 0) {
					this.addRailSpd(-1);
					this.m_bRepaint = (byte) 1;
					return 0;
				}
				if (railIndex == 1) {
					this.addRailSpd(1);
					this.m_bRepaint = (byte) 1;
					return 0;
				}
			}
		}
		// Confirm wins over cancel, as in checkCursorKeyM.
		if (CanvasEx.m_sbaKey[4] == 1 || this.isMouseClickL() != 0) {
			this.m_iMsgWait = 0;
			result = 1;
		} else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1) {
			this.m_iMsgWait = 0;
			result = -1;
		} else {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns 22 when plugin 17 is present (isPlugin returns nonzero) and 16 otherwise.
	/// </summary>
	public int getMaxSpeed() {
		int maxSpeed;
		maxSpeed = isPlugin(17) != 0 ? 22 : 16;
		return maxSpeed;
	}
}
