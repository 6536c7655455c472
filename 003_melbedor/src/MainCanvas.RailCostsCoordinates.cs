/*
 * Lays and prices track, converts positions between map cells, fine coordinates, the screen and
 * the bitmap, reads land values and map types, picks fonts, and resets state when a game starts.
 * extendRail walks a straight run from the current rail point toward the target in m_sdwa[12..14].
 * It uses Rail, Bunki, FoBuild and the map to decide where the run stops, and prices it with
 * getRailCost and getBuyCost. It then either previews the run with putRail or builds it with
 * addRail. The conversions all depend on the view centre in m_sdwa[15]/[16], the cell size
 * m_swa[6] and m_iBlockSize, so changing any of them moves every screen position. The start
 * routines set m_iState to 16 or 17 (startGame_main2), to 17 (createScenario) and to 18
 * (startGame_main3).
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using System;

internal partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Extends rail in a straight line from (m_iFZ, m_iFY, m_iFX) toward the target (m_sdwa[12],
    /// [13], [14]) in steps of m_swa[7]. The run stops early at map edges, height limits, existing
    /// rails and branches, map type 27 cells, or after 14000 units along either axis. With s == 0
    /// it only previews; otherwise it builds rail of type typ, makes the new end the start, and
    /// shifts the target and the view by the same amount. It returns the track cost without land,
    /// which m_sqwCost also holds with land added; it returns 0 when the run is blocked before its
    /// first step.
    /// </summary>
    public int extendRail(int s, int typ)
    {
        int c;
        // A target at the same y and x as the start leaves nothing to build, whatever its height.
        if (m_iFY == m_sdwa[13] && m_iFX == m_sdwa[14])
        {
            c = 0;
        }
        else
        {
            int cost = 0;
            int prm = m_iCmdPrm;
            // Cleared before the early returns below, so a refused run does not leave the previous
            // call's cost in place.
            m_sqwCost = 0L;
            int blockY = m_iFY / m_swa[7];
            int blockX = m_iFX / m_swa[7];
            int endBlockY = m_sdwa[13] / m_swa[7];
            int endBlockX = m_sdwa[14] / m_swa[7];
            int diffY = endBlockY - blockY;
            int diffX = endBlockX - blockX;
            // Reduces the run to its smallest whole step. For diffY 6 and diffX 4 blocks the GCD
            // is 2, so each step moves (3, 2) blocks and the track only stops on blocks that the
            // straight line passes through exactly.
            int gCD = TUJLib.getGCD(diffY, diffX);
            int stepY = diffY / gCD;
            int stepX = diffX / gCD;
            float angleYX360f = TUJLib.getAngleYX360f(stepY, stepX);
            int diffAngle = getDiffAngle(m_iFZ, m_iFY, m_iFX, stepY, stepX);
            // getDiffAngle values from 28 to 152 at the start point refuse the run; values of 0 to
            // 27, and 153 or more, let it go on.
            if (diffAngle > 27 && diffAngle < 153)
            {
                return 0;
            }
            int stepZ = 0;
            // 32767 in m_iCmdPrm means the height tracks the target's height. Any other value is a
            // fixed gradient, multiplied by the step's length in blocks; for step (3, 4) and prm 2
            // the per-step change is 10, in the scaled z used below.
            if (prm != 32767)
            {
                stepZ = (int)((double)(float)prm * (double)FastMath.sqrt(stepY * stepY + stepX * stepX));
            }
            else
            {
                int distY = m_sdwa[13] - m_iFY;
                int distX = m_sdwa[14] - m_iFX;
                // Spreads the height gap evenly. The change per step is the total rise times one
                // step's length over the whole y-x distance, which comes out already multiplied by
                // zScale.
                stepZ = (int)((double)(m_sdwa[12] - m_iFZ) * System.Math.Sqrt((double)(stepY * m_swa[6] * stepY * m_swa[6] + stepX * m_swa[6] * stepX * m_swa[6])) / System.Math.Sqrt(distY * distY + distX * distX));
            }
            // z is kept multiplied by zScale (m_swa[6] over m_swa[7]) so small per-step climbs add
            // up without being lost to integer division; z / zScale is the real height.
            int zScale = m_swa[6] / m_swa[7];
            int z = m_iFZ * zScale;
            int ry = m_iFY;
            int rx = m_iFX;
            int stepRY = stepY * m_swa[7];
            int stepRX = stepX * m_swa[7];
            // Before any step, the first block ahead must fit the command. For 1311 the start must
            // be at or above -19 and not above the ground there. For every command except 1211 it
            // must not be below the ground.
            if (m_iCmdNow == 1311)
            {
                if (m_iFZ < -19 || (double)m_iFZ > Map.getZ_RYX(ry + stepRY, rx + stepRX))
                {
                    return 0;
                }
            }
            else if (m_iCmdNow != 1211 && (double)m_iFZ < Map.getZ_RYX(ry + stepRY, rx + stepRX))
            {
                return 0;
            }
            int nextBlockY = blockY + stepY;
            int nextBlockX = blockX + stepX;
            // The first step must stay within 0..Map.m_gy and 0..Map.m_gx, with the upper bounds
            // inclusive.
            if (nextBlockY < 0 || nextBlockY > Map.m_gy || nextBlockX < 0 || nextBlockX > Map.m_gx)
            {
                return 0;
            }
            int count = 0;
            int sumY = 0;
            int sumX = 0;
            // The first pass checks the start point itself without moving; count is the number of
            // steps taken so far.
            bool first = true;
            while (true)
            {
                if (!first)
                {
                    count++;
                    z += stepZ;
                    blockY += stepY;
                    blockX += stepX;
                }
                first = false;
                ry = blockY * m_swa[7];
                rx = blockX * m_swa[7];
                // sumY and sumX count the start pass too, so each equals step * (count + 1). With
                // m_swa[7] 100 and step y 3, sumY reaches 141 (14100 units) when count is 46, and
                // the run ends on the block it has already moved to.
                sumY += stepY;
                sumX += stepX;
                if (System.Math.Abs(sumY * m_swa[7]) >= 14000 || System.Math.Abs(sumX * m_swa[7]) >= 14000)
                {
                    break;
                }
                // Rail ends at this point, looked up at the real height z / zScale.
                int[] railEnds = Rail.searchRailEnd(z / zScale, ry, rx);
                if (railEnds != null)
                {
                    // More than two ends meet here, so the run stops one step back, or at this
                    // point if it is the start.
                    if (railEnds.Length > 2)
                    {
                        if (count > 0)
                        {
                            blockY -= stepY;
                            blockX -= stepX;
                        }
                        break;
                    }
                    // Two ends where either rail is found by FoBuild.searchIndex_rail stop the run
                    // in the same way.
                    if (railEnds.Length == 2 && (FoBuild.searchIndex_rail(railEnds[0]) >= 0 || FoBuild.searchIndex_rail(railEnds[1]) >= 0))
                    {
                        if (count > 0)
                        {
                            blockY -= stepY;
                            blockX -= stepX;
                        }
                        break;
                    }
                    // Checks each end from the last. Ends 1 to 30 degrees off the run (folded by
                    // diffAngle90f) are passed over. At the start, an end more than 30 off ends
                    // the run at the start point, and an end on the line is passed over. After the
                    // start, an end more than 30 off, or one on the line that is not a start or
                    // end of its rail, stops the run one step back. An end on the line that is its
                    // rail's start or end makes this point the last one.
                    int m = railEnds.Length - 1;
                    for (; m >= 0; m--)
                    {
                        float diff = TUJLib.diffAngle90f(angleYX360f, Rail.getAngleYX360f(railEnds[m]));
                        if (diff <= 30.0 && diff != 0.0)
                        {
                            continue;
                        }
                        if (count == 0)
                        {
                            if (diff > 30.0)
                            {
                                break;
                            }
                            continue;
                        }
                        if (diff != 0.0 || Rail.isStartEnd(railEnds[m], z / zScale, ry, rx) == 0)
                        {
                            blockY -= stepY;
                            blockX -= stepX;
                        }
                        break;
                    }
                    // An end that stopped the scan ends the run.
                    if (m >= 0)
                    {
                        break;
                    }
                    // After the start, even ends that were only slightly off end the run here.
                    if (count != 0 || railEnds.Length > 2)
                    {
                        break;
                    }
                }
                // The && binds first. At the start with no rail ends, or at the target block,
                // Bunki.isSet returning 0 for the first rail's vector stops the run, one step back
                // unless this is the start.
                if (count == 0 && railEnds == null || (blockY == endBlockY && blockX == endBlockX))
                {
                    int[] railsHere = Rail.getAll_RZYX(z / zScale, ry, rx);
                    if (railsHere.Length > 0 && Bunki.isSet(z / zScale, ry, rx, angleYX360f, Rail.getVectorY(railsHere[0]), Rail.getVectorX(railsHere[0])) == 0)
                    {
                        if (count != 0)
                        {
                            blockY -= stepY;
                            blockX -= stepX;
                        }
                        break;
                    }
                }
                else if (count != 0)
                {
                    // Between the start and the target, passing through a point that lies along an
                    // existing rail in the same direction, but is not its start or end, stops the
                    // run one step back.
                    int[] rails = Rail.getAll_RZYX(z / zScale, ry, rx);
                    if (rails != null)
                    {
                        int l = rails.Length - 1;
                        for (; l >= 0; l--)
                        {
                            if (TUJLib.diffAngle90f(angleYX360f, Rail.getAngleYX360f(rails[l])) == 0.0 && Rail.isStartEnd(rails[l], z / zScale, ry, rx) == 0)
                            {
                                blockY -= stepY;
                                blockX -= stepX;
                                break;
                            }
                        }
                        if (l >= 0)
                        {
                            break;
                        }
                    }
                }
                // The first block ahead was checked before the loop, so the first pass makes only
                // the rail checks above.
                if (count == 0)
                {
                    continue;
                }
                // Gets the land under the run so far, from the start to this point at width 19, as
                // y, x pairs. Any cell of map type 27 among them stops the run one step back; k
                // counts down over the pairs and stays nonzero only if such a cell was found.
                int[] meshes = getUseMeshRail_Buy(m_iFY, m_iFX, ry, rx, 19);
                int k;
                for (k = meshes.Length; k > 0; k -= 2)
                {
                    if (getMapTyp(meshes[k - 2], meshes[k - 1]) == 27)
                    {
                        break;
                    }
                }
                if (k != 0)
                {
                    blockY -= stepY;
                    blockX -= stepX;
                    break;
                }
                if (blockY == endBlockY && blockX == endBlockX)
                {
                    break;
                }
                // Checks the height at the next step against the ground there. Command 1311 must
                // stay between -19 and the ground. Commands other than 1211 must stay within 1 of
                // the ground when tracking the target height, and may not be more than 1 below it
                // on a fixed gradient.
                int nz = (z + stepZ) / zScale;
                if (m_iCmdNow == 1311)
                {
                    if (nz < -19 || (double)nz > Map.getZ_RYX(ry + stepRY, rx + stepRX))
                    {
                        break;
                    }
                }
                else if (m_iCmdNow != 1211)
                {
                    if (prm == 32767)
                    {
                        if ((double)System.Math.Abs(nz - Map.getZ_RYX(ry + stepRY, rx + stepRX)) > 1.0)
                        {
                            break;
                        }
                    }
                    else if ((double)(nz + 1) < Map.getZ_RYX(ry + stepRY, rx + stepRX))
                    {
                        break;
                    }
                }
                int followY = blockY + stepY;
                int followX = blockX + stepX;
                // As before the loop, the next block must stay on the map.
                if (followY < 0 || followY > Map.m_gy || followX < 0 || followX > Map.m_gx)
                {
                    break;
                }
            }
            // Converts back to the real height and the fine coordinates of the last block the run
            // kept.
            z /= zScale;
            ry = blockY * m_swa[7];
            rx = blockX * m_swa[7];
            int dz = z - m_iFZ;
            int dy = ry - m_iFY;
            int dx = rx - m_iFX;
            // m_iRailSpd is passed as the rail type for pricing.
            cost = getRailCost(dz, dy, dx, m_iRailSpd);
            m_sqwCost = cost;
            // m_sqwCost adds the land the run passes over, while the value returned stays the
            // track cost alone.
            m_sqwCost += getBuyCost(getUseMeshRail_Buy(m_iFY, m_iFX, ry, rx, 19), 0);
            if (s == 0)
            {
                // The preview uses kind 0 for a run that tracks the target height and 1 for a
                // fixed gradient. The start does not move, and the reached end goes into m_iNZ,
                // m_iNY and m_iNX.
                byte kind = ((prm == 32767) ? ((byte)0) : ((byte)1));
                putRail(m_iFZ, m_iFY, m_iFX, z, ry, rx, 16776960, kind);
                // Later runs toward this target aim at the height actually reached.
                m_sdwa[12] = z;
                m_iNZ = z;
                m_iNY = ry;
                m_iNX = rx;
            }
            else
            {
                // Builds the run, then makes its end the new start.
                addRail(typ, m_iRailSpd, m_iFZ, m_iFY, m_iFX, z, ry, rx);
                m_iFZ = z;
                m_iFY = ry;
                m_iFX = rx;
                // The target and the view centre move by the same displacement, so from a start of
                // 0 an end at 3000 puts the target at 6000. y and x are then kept between m_swa[6]
                // and the map size times m_swa[6]; the height is not clamped.
                m_sdwa[12] = z + dz;
                m_sdwa[13] = ry + dy;
                m_sdwa[14] = rx + dx;
                m_sdwa[15] = m_sdwa[15] + dy;
                m_sdwa[16] = m_sdwa[16] + dx;
                m_sdwa[13] = ((m_sdwa[13] < Map.m_my * m_swa[6]) ? m_sdwa[13] : (Map.m_my * m_swa[6]));
                m_sdwa[14] = ((m_sdwa[14] < Map.m_mx * m_swa[6]) ? m_sdwa[14] : (Map.m_mx * m_swa[6]));
                m_sdwa[13] = ((m_sdwa[13] > m_swa[6]) ? m_sdwa[13] : ((int)m_swa[6]));
                m_sdwa[14] = ((m_sdwa[14] > m_swa[6]) ? m_sdwa[14] : ((int)m_swa[6]));
                m_sdwa[15] = ((m_sdwa[15] < Map.m_my * m_swa[6]) ? m_sdwa[15] : (Map.m_my * m_swa[6]));
                m_sdwa[16] = ((m_sdwa[16] < Map.m_mx * m_swa[6]) ? m_sdwa[16] : (Map.m_mx * m_swa[6]));
                m_sdwa[15] = ((m_sdwa[15] > m_swa[6]) ? m_sdwa[15] : ((int)m_swa[6]));
                m_sdwa[16] = ((m_sdwa[16] > m_swa[6]) ? m_sdwa[16] : ((int)m_swa[6]));
                // The put-rail fields record this run's new start and target.
                m_iPutRailFZ = m_iFZ;
                m_iPutRailFY = m_iFY;
                m_iPutRailFX = m_iFX;
                m_iPutRailTZ = m_sdwa[12];
                m_iPutRailTY = m_sdwa[13];
                m_iPutRailTX = m_sdwa[14];
                // m_lSCY and m_lSCX keep the view position from before the move; m_la[17] and [18]
                // take the moved position as well.
                m_lSCY = m_la[15];
                m_lSCX = m_la[16];
                m_la[15] = m_la[15] + dy * m_swa[6] * 10;
                m_la[16] = m_la[16] + dx * m_swa[6] * 10;
                m_la[17] = m_la[15];
                m_la[18] = m_la[16];
            }
            m_bRepaint = 1;
            c = cost;
        }
        return c;
    }

    /// <summary>
    /// Scales length by the per-type cost in hundredths: length 250 with Rail.getCost 40 gives 100.
    /// The product is an int, and the division truncates.
    /// </summary>
    public int getRailCost(int len, int typ)
    {
        int result = len * Rail.getCost(typ) / 100;
        return result;
    }

    public int getRailCost(int z, int y, int x, int typ)
    {
        return getRailCost((int)System.Math.Sqrt(z * z + y * y + x * x), typ);
    }

    /// <summary>
    /// Registers a rail from (fz, fy, fx) to (tz, ty, tx), in this order: branch points where
    /// Bunki.isSet reports one, block sections and signal antennas at both ends, train updates,
    /// then land. typ 3 buys no land. typ 2 buys every cell from Sub.getUseMeshRail with flag 1,
    /// and other types buy the filtered width 19 cells with flag 0.
    /// </summary>
    public void addRail(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int dy = ty - fy;
        int dx = tx - fx;
        // The point four reduced steps along the rail from each end is passed to Bunki.isSet with
        // that end's heading; for a run of (6, 4), that point is (12, 8) from the start.
        int gCD = TUJLib.getGCD(dy, dx);
        dy /= gCD;
        dx /= gCD;
        dy *= 4;
        dx *= 4;
        float angle = TUJLib.getAngleYX360f(ty - fy, tx - fx);
        if (Bunki.isSet(fz, fy, fx, angle, fy + dy, fx + dx) != 0)
        {
            addPoint(fz, fy, fx, angle, 1);
        }
        // The heading at the far end points back along the rail and is wrapped into the range 0 to
        // below 360.
        angle = (float)(angle + 180f);
        if ((double)angle >= 360.0)
        {
            angle = (float)(angle - 360f);
        }
        if (Bunki.isSet(tz, ty, tx, angle, ty - dy, tx - dx) != 0)
        {
            addPoint(tz, ty, tx, angle, 1);
        }
        Heisoku.addRail(typ, spd, fz, fy, fx, tz, ty, tx);
        Heisoku.checkSignalAntennaHeisoku(fz, fy, fx);
        Heisoku.checkSignalAntennaHeisoku(tz, ty, tx);
        Train.renewHeisoku();
        if (typ == 3)
        {
        }
        else if (typ == 2)
        {
            clearGroundID(buyTochi(Sub.getUseMeshRail(fy, fx, ty, tx, -1), 1));
        }
        else
        {
            clearGroundID(buyTochi(getUseMeshRail_Buy(fy, fx, ty, tx, 19), 0));
        }
    }

    public void addRail(int typ, int spd, int fy, int fx, int ty, int tx)
    {
        // Both ends are placed at ground height, truncated to int.
        addRail(typ, spd, (int)Map.getZ_RYX(fy, fx), fy, fx, (int)Map.getZ_RYX(ty, tx), ty, tx);
    }

    /// <summary>
    /// am holds (y, x) pairs, so it must have an even length. Road tiles cost nothing. As buyTochi
    /// charges: the first paddy (type 5) bought of a 2 x 2 group turns the rest of it to type 4
    /// (checkTanbo), which costs the land value alone.
    /// </summary>
    public long getBuyCost(int[] am, byte hori)
    {
        long cost = 0L;
        for (int i = 0; i < am.Length; i += 2)
        {
            int x = am[i + 1];
            int y = am[i];
            if (Map.isRoad(y, x) == 0)
            {
                long price = getPrice(y, x);
                // The inner loop runs only while this cell is a paddy, and only over the pairs
                // before it. Any earlier non-road paddy in the same 2 x 2 group (y / 2, x / 2)
                // cuts the price to the land value. For paddies at (4, 6) and then (5, 7), the
                // second is priced at land value.
                for (int j = 0; j < i && getMapTyp(y, x) == 5; j += 2)
                {
                    if (am[j] / 2 == y / 2 && am[j + 1] / 2 == x / 2 && getMapTyp(am[j], am[j + 1]) == 5 && Map.isRoad(am[j], am[j + 1]) == 0)
                    {
                        price = getLandValue_myx(y, x);
                    }
                }
                cost += price;
            }
        }

        return cost;
    }

    /// <summary>
    /// Length doubles when either end is above height 0 and halves otherwise: a length of 100 gives
    /// 200 when raised and 50 at or below ground.
    /// </summary>
    public int getCostConstructRail(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int length = TUJLib.getLength(fy, fx, ty, tx);
        if (fz > 0 || tz > 0)
        {
            length *= 2;
        }
        else
        {
            length /= 2;
        }
        return length;
    }

    /// <summary>
    /// A plain sum of getPrice over y, x pairs, without getBuyCost's road and paddy rules.
    /// </summary>
    public long getCostBuyGround(int[] am)
    {
        long cost = 0L;
        for (int i = 0; i < am.Length; i += 2)
        {
            cost += getPrice(am[i], am[i + 1]);
        }

        return cost;
    }

    /// <summary>
    /// Keeps from Sub.getUseMeshRail's y, x pairs only the cells that Map.isTrain rejects and that
    /// are not map type 1 or 10. When none remain, the result is an empty array, not null.
    /// </summary>
    public int[] getUseMeshRail_Buy(int fy, int fx, int ty, int tx, int len)
    {
        int[] result = null;
        int[] useMeshRail = Sub.getUseMeshRail(fy, fx, ty, tx, len);
        result = new int[0];
        for (int i = 0; i < useMeshRail.Length; i += 2)
        {
            int mapTyp = getMapTyp(useMeshRail[i], useMeshRail[i + 1]);
            if (Map.isTrain(mapTyp) == 0 && mapTyp != 1 && mapTyp != 10)
            {
                result = TUJLib.arrayadd(result, useMeshRail[i]);
                result = TUJLib.arrayadd(result, useMeshRail[i + 1]);
            }
        }

        return result;
    }

    /// <summary>
    /// Gives the quarter turns between two bit-coded directions, from 0 to 2; directions 0 and 3
    /// differ by 3, which wraps to 1.
    /// </summary>
    public int getAngle(int pa, int pb)
    {
        int directionA = getDirection(pa);
        int direction = getDirection(pb);
        int diff = System.Math.Abs(directionA - direction);
        int result;
        if (diff < 2)
        {
            result = diff;
        }
        else
        {
            diff = 4 - diff;
            result = diff;
        }
        return result;
    }

    public int getClrR(int c)
    {
        int byteFromInt = getByteFromInt(c, 2);
        return byteFromInt;
    }

    public int getClrG(int c)
    {
        int byteFromInt = getByteFromInt(c, 1);
        return byteFromInt;
    }

    public int getClrB(int c)
    {
        int byteFromInt = getByteFromInt(c, 0);
        return byteFromInt;
    }

    /// <summary>
    /// n 0 gives the low byte and n 1 the second byte. Any other n shifts by 16 with no mask, so
    /// bits above the third byte stay in the result. For 0x123456, R is 0x12, G is 0x34 and B is
    /// 0x56.
    /// </summary>
    public int getByteFromInt(int v, int n)
    {
        return (n == 0) ? (v & 0xFF) : ((n == 1) ? (v >> 8 & 0xFF) : (v >> 16));
    }

    public int getDiaRecordTime()
    {
        // Wraps m_la[0] every 36288000 units, which is 168 of getHour's hours of 216000 units
        // each.
        int result = (int)(m_la[0] % 36288000);
        return result;
    }

    public int getMYfromSY(int y)
    {
        int mYfromRY = getMYfromRY(getRYfromSY(y));
        return mYfromRY;
    }

    public int getMYfromPY(int y)
    {
        int mYfromRY = getMYfromRY(getRYfromPY(y));
        return mYfromRY;
    }

    public int getMYfromRY(int y)
    {
        // Integer division puts fine coordinates 0 to m_swa[6] - 1 in cell 0.
        int result = y / m_swa[6];
        return result;
    }

    public int getRYfromSY(int y)
    {
        // Takes the offset from the screen's middle, scales it by m_swa[6] per m_iBlockSize
        // pixels, and adds the view centre m_sdwa[15]. With height 480, m_swa[6] 100, m_iBlockSize
        // 20 and centre 5000, row 260 gives 5100. Division truncates toward zero.
        y -= getHeight() / 2;
        y = y * m_swa[6] / m_iBlockSize;
        return y + m_sdwa[15];
    }

    public double getRYfromSYf(int y)
    {
        double ry = y;
        ry -= (double)getHeight() / 2.0;
        ry = ry * m_swa[6] / m_iBlockSize;
        return ry + (double)m_sdwa[15];
    }

    public int getRYfromPY(int y)
    {
        // Flips y so row 0 is the bottom of the canvas, then converts it as a screen row.
        int rYfromSY = getRYfromSY(getHeight() - y - 1);
        return rYfromSY;
    }

    public double getRYfromPYf(int y)
    {
        double rYfromSYf = getRYfromSYf(getHeight() - y - 1);
        return rYfromSYf;
    }

    public int getRYfromMY(int y)
    {
        int result = y * m_swa[6];
        return result;
    }

    public int getRYfromMYC(int y)
    {
        // Gives the middle of the cell rather than its top edge.
        int a = getRYfromMY(y) + m_swa[6] / 2;
        return a;
    }

    public int getSYfromMY(int y)
    {
        int sYfromRY = getSYfromRY(y * m_swa[6]);
        return sYfromRY;
    }

    public int getPYfromMY(int y)
    {
        int pYfromSY = getHeight() - getSYfromMY(y) - 1;
        return pYfromSY;
    }

    public int getPYfromMY_AY()
    {
        // m_swa[4] is the cell row that startGame_main1 turns into the starting view centre.
        int pYfromMY = getPYfromMY(m_swa[4]);
        return pYfromMY;
    }

    public int getSYfromRY(int y)
    {
        // Reverses getRYfromSY, but the two terms are divided separately, so a round trip can be
        // off by one pixel.
        y = y * m_iBlockSize / m_swa[6];
        y = y - m_sdwa[15] * m_iBlockSize / m_swa[6];
        return y + getHeight() / 2;
    }

    public int getPYfromRY(int y)
    {
        int result = getHeight() - getSYfromRY(y) - 1;
        return result;
    }

    public int getMXfromSX(int x)
    {
        int mXfromRX = getMXfromRX(getRXfromSX(x));
        return mXfromRX;
    }

    public int getMXfromRX(int x)
    {
        int result = x / m_swa[6];
        return result;
    }

    public int getRXfromSX(int x)
    {
        x -= getWidth() / 2;
        x = x * m_swa[6] / m_iBlockSize;
        return x + m_sdwa[16];
    }

    public double getRXfromSXf(int x)
    {
        double rx = x;
        rx -= (double)getWidth() / 2.0;
        rx = rx * m_swa[6] / m_iBlockSize;
        return rx + (double)m_sdwa[16];
    }

    public int getRXfromMX(int x)
    {
        int result = x * m_swa[6];
        return result;
    }

    public int getRXfromMXC(int x)
    {
        int a = getRXfromMX(x) + m_swa[6] / 2;
        return a;
    }

    public int getSXfromMX(int x)
    {
        int sXfromRX = getSXfromRX(x * m_swa[6]);
        return sXfromRX;
    }

    public int getSXfromMX_AX()
    {
        int sXfromMX = getSXfromMX(m_swa[5]);
        return sXfromMX;
    }

    public int getSXfromRX(int x)
    {
        x = x * m_iBlockSize / m_swa[6];
        x = x - m_sdwa[16] * m_iBlockSize / m_swa[6];
        return x + getWidth() / 2;
    }

    /// <summary>
    /// Turns a flipped screen row into a bitmap row. The fine y is measured back from the map's far
    /// edge, m_swa[6] * m_swa[0], then scaled to m_iBMPHeight rows, so fine y 0 gives m_iBMPHeight.
    /// </summary>
    public double getBYfromPY(int y)
    {
        double ry = getRYfromPYf(y);
        ry = m_swa[6] * m_swa[0] - ry;
        double by = ry * m_iBMPHeight / (m_swa[6] * m_swa[0]);
        return by;
    }

    public double getBXfromSX(int x)
    {
        // x is not flipped: fine x 0 is bitmap column 0.
        double bx = getRXfromSXf(x) * m_iBMPWidth / (m_swa[6] * m_swa[1]);
        return bx;
    }

    public double getBHfromSH(int h)
    {
        // Converts screen pixels to cells (m_iBlockSize per cell), then cells to bitmap rows
        // (m_iBMPHeight over m_swa[0] cells).
        double bh = (double)m_iBMPHeight * (double)h / m_iBlockSize / m_swa[0];
        return bh;
    }

    public double getBWfromSW(int w)
    {
        double bw = (double)m_iBMPWidth * (double)w / m_iBlockSize / m_swa[1];
        return bw;
    }

    public int getDirection(int p)
    {
        // Masks are tested from 0x11 upward, so the lowest match wins; no match gives 0, the same
        // as 0x11.
        return ((p & 0x11) != 0) ? 0 : (((p & 0x22) != 0) ? 1 : (((p & 0x44) != 0) ? 2 : (((p & 0x88) != 0) ? 3 : 0)));
    }

    public DJFont getDJFont()
    {
        // Until m_iState reaches 18 the medium font is always used. From then on, m_sba[16] picks
        // the font: 0 medium, 1 small, anything else tiny.
        return (m_sba[16] == 0 || m_iState < 18) ? m_fontM : ((m_sba[16] == 1) ? m_fontS : m_fontT);
    }

    public DJFont getDJFontBig()
    {
        // Makes the same choice as getDJFont.
        return (m_sba[16] == 0 || m_iState < 18) ? m_fontM : ((m_sba[16] == 1) ? m_fontS : m_fontT);
    }

    public DJFont getDJFontSmall()
    {
        // Does not depend on m_iState: m_sba[16] 0 gives the small font, and any other value the
        // tiny one.
        return (m_sba[16] == 0) ? m_fontS : m_fontT;
    }

    public int getFontSize()
    {
        int height = getDJFont().getHeight();
        return height;
    }

    public int getFontSizeBig()
    {
        int height = getDJFontBig().getHeight();
        return height;
    }

    public int getFontSizeSmall()
    {
        int height = getDJFontSmall().getHeight();
        return height;
    }

    public void setFontSmall()
    {
        s_tug.setFont(getDJFontSmall());
    }

    public void setFontStandard()
    {
        s_tug.setFont(getDJFont());
    }

    public void setFontTiny()
    {
        s_tug.setFont(m_fontT);
    }

    public int getHour(int ac)
    {
        // One hour is 60 * 60 * 60 = 216000 units of m_la[0]; ac adds an offset in the same units
        // before the division.
        int result = (int)((m_la[0] + ac) / 60 / 60 / 60);
        return result;
    }

    public int getHour()
    {
        int hour = getHour(0);
        return hour;
    }

    public long getLandValue(int v)
    {
        // v is halved with truncation first, so 2n and 2n + 1 give the same result, and the -1
        // from an off-map block gives the same as 0.
        long value = pow_2_16(v / 2) / 4;
        return value;
    }

    public long getLandValue_myx(int my, int mx)
    {
        // Converts a cell to its block at Map.m_bms cells per block.
        long landValue = getLandValue(getMapVal_byx(my / Map.m_bms, mx / Map.m_bms));
        return landValue;
    }

    public long getLandValue_byx(int by, int bx)
    {
        long landValue = getLandValue(getMapVal_byx(by, bx));
        return landValue;
    }

    public int getTextWidth()
    {
        int width = getWidth();
        int doubled = width * 2;
        int fontSize = getFontSize();
        // Twice the width over the font height: 480 pixels with a 16 pixel font gives 60.
        int result = doubled / fontSize;
        return result;
    }

    public int getVector(int d)
    {
        // Gives the index of the lowest set bit among the low eight, or -1 if none is set.
        return ((d & 1) != 0) ? 0 : (((d & 2) != 0) ? 1 : (((d & 4) != 0) ? 2 : (((d & 8) != 0) ? 3 : (((d & 0x10) != 0) ? 4 : (((d & 0x20) != 0) ? 5 : (((d & 0x40) != 0) ? 6 : (((d & 0x80) != 0) ? 7 : (-1))))))));
    }

    public int getVectorDiff(int v, int w)
    {
        // Gives the distance around eight directions, from 0 to 4; 1 and 7 differ by 6, which
        // wraps to 2.
        int diff = System.Math.Abs(v - w);
        if (diff > 4)
        {
            diff = 8 - diff;
        }
        int result = diff;
        return result;
    }

    public int getVectorDiffFromD(int a, int b)
    {
        int vector = getVector(a);
        int vector2 = getVector(b);
        int vectorDiff = getVectorDiff(vector, vector2);
        return vectorDiff;
    }

    public int getMapVal_myx(int my, int mx)
    {
        int mapVal_byx = getMapVal_byx(my / Map.m_bms, mx / Map.m_bms);
        return mapVal_byx;
    }

    public int getMapVal_byx(int by, int bx)
    {
        // Off-map blocks give -1, which the neighbour average and maximum below leave out.
        return (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX) ? (-1) : Block.getLandValue(by * Sub.m_iBX + bx);
    }

    public float getNeiMapValAvg_myx(int my, int mx)
    {
        float neiMapValAvg_byx = getNeiMapValAvg_byx(my / Map.m_bms, mx / Map.m_bms);
        return neiMapValAvg_byx;
    }

    public float getNeiMapValAvg_byx(int by, int bx)
    {
        // Averages only the four side neighbours that are on the map; with none on it, 0 / 0 in
        // double gives NaN.
        int sum = 0;
        int count = 0;
        int mapVal_byx = getMapVal_byx(by - 1, bx);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }

        mapVal_byx = getMapVal_byx(by, bx - 1);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }

        mapVal_byx = getMapVal_byx(by, bx + 1);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }

        mapVal_byx = getMapVal_byx(by + 1, bx);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }

        return (float)((double)sum / (double)count);
    }

    public int getNeiMapValMax_byx(int by, int bx)
    {
        // Starting at 0 leaves off-map neighbours (-1) out, so the result is never below 0.
        int max = 0;
        int mapVal_byx = getMapVal_byx(by - 1, bx);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }

        mapVal_byx = getMapVal_byx(by, bx - 1);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }

        mapVal_byx = getMapVal_byx(by, bx + 1);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }

        mapVal_byx = getMapVal_byx(by + 1, bx);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }

        return max;
    }

    public int getNeiMapValMax_myx(int my, int mx)
    {
        int neiMapValMax_byx = getNeiMapValMax_byx(my / Map.m_bms, mx / Map.m_bms);
        return neiMapValMax_byx;
    }

    public int getMapTyp(int y, int x)
    {
        // Row-major over m_swa[1] columns; cells outside m_swa[0] by m_swa[1] give -1.
        int result = ((y >= 0 && y < m_swa[0] && x >= 0 && x < m_swa[1]) ? Map.m_aTyp[y * m_swa[1] + x] : (-1));
        return result;
    }

    public int getRoadNeighbor(int y, int x)
    {
        // Counts roads on the four sides; an off-map side passes -1 to isRoad.
        int count = 0;
        if (isRoad(getMapTyp(y - 1, x)) != 0)
        {
            count++;
        }

        if (isRoad(getMapTyp(y + 1, x)) != 0)
        {
            count++;
        }

        if (isRoad(getMapTyp(y, x - 1)) != 0)
        {
            count++;
        }

        if (isRoad(getMapTyp(y, x + 1)) != 0)
        {
            count++;
        }

        return count;
    }

    public int[] getArrowVYX()
    {
        int[] vector_Len = TUJLib.getVector_Len(m_iArrowY, m_iArrowX, 100);
        return vector_Len;
    }

    public void startGame_main1()
    {
        // putDT counts the day, month and year ends from the new game's date (createMap's scenario
        // calls it first), as at the program's start.
        m_iBeforeDay = 0;
        m_iBeforeMonth = 0;
        m_iBeforeYear = 0;
        Heisoku.resize(0);
        Rail.resize(0);
        Train.resize(0);
        Train_rs.resize(0);
        Antenna.resize(0);
        Signal.resize(0);
        FoBuild.resize(0);
        Form.resize(0);
        Station.resize(0);
        StBuild.resize(0);
        // The cells of the stations go with them, so a second game starts with none.
        Station.renewMesh();
        RoadExtend.resize(0);
        Traveler.resize(0);
        Destination.resize(0);
        Transfer.resize(0);
        Route.resize(0);
        // Each slot that Bunki.size() and Station.size() still report gets y -1.
        for (int i = 0; i < Bunki.size(); i++)
        {
            Bunki.m_y[i] = -1;
        }

        for (int j = 0; j < Station.size(); j++)
        {
            Station.m_y[j] = -1;
        }

        // Builds 47 colours from three base-3 digits of k. The digits k % 3, k / 3 % 3 and k / 9
        // (which runs 0 to 5) say how many times 2236928, 2228258 and 8738 are subtracted from
        // 16777215. k 0 gives 16777215, and k 46 (digits 1, 0, 5) gives 14496597.
        for (int k = 0; k < 47; k++)
        {
            int shadeR = k % 3;
            int shadeG = k / 3 % 3;
            int shadeB = k / 9;
            BuyTrainClr[k] = 16777215 - shadeR * 2236928 - shadeG * 2228258 - shadeB * 8738;
        }

        m_la[4] = 0L;
        m_la[5] = 0L;
        m_la[6] = 0L;
        m_la[7] = 0L;
        m_la[8] = 0L;
        m_la[9] = 0L;
        m_la[10] = 0L;
        m_la[13] = 0L;
        m_la[11] = 0L;
        m_la[12] = 0L;
        // The day's, month's and period's income and costs, and the ones before them (putIncome).
        for (int i = 0; i < 12; i++)
        {
            m_sdwa[i] = 0;
        }
        // Sets the start time. An m_sba[6] above 0 moves it back by 165888000 units (32 blocks of
        // 5184000, each 24 of getHour's hours), which createScenario later runs forward.
        m_la[0] = 468503998L;
        if (m_sba[6] > 0)
        {
            m_la[0] -= 165888000L;
        }
        initTimeScale();
        createMap(Sub.m_iBY, Sub.m_iBX);
        // m_sba[17] is copied into m_sba[3] after the map is built.
        m_sba[3] = m_sba[17];
        m_la[9] = 0L;
        m_swa[2] = 12;
        m_swa[3] = 292;
        // The view starts centred on cell (m_swa[4], m_swa[5]); m_la[15] to [18] hold the same
        // centre multiplied by 1000.
        m_sdwa[15] = m_swa[6] * m_swa[4];
        m_sdwa[16] = m_swa[6] * m_swa[5];
        m_la[17] = m_sdwa[15] * 1000;
        m_la[15] = m_la[17];
        m_la[18] = m_sdwa[16] * 1000;
        m_la[16] = m_la[18];
        // The starting fund scales with the map's area in units of 65536, and is ten times larger
        // when TUWnd2 reports position 2 for m_iWndTitleHajime. An area of 262144 gives 40000000
        // or 4000000.
        if (TUWnd2.m_ia2Pos[m_iWndTitleHajime] == 2)
        {
            setFund(Map.getArea() / 65536L * 10000000);
        }
        else
        {
            setFund(Map.getArea() / 65536L * 1000000);
        }
        m_sdwa[17] = 0;
        m_la[2] = 0L;
    }

    public void initTimeScale()
    {
        // Traveler and Train share one time scale. m_sba[17] lowers pow_2's argument here and
        // raises it in the denominator.
        Traveler.m_timesc = pow_2(6 - m_sba[17]) * 60;
        Train.m_timesc = Traveler.m_timesc;
        Sub.s_iTSDenominator = pow_2(m_sba[17] - 1);
    }

    /// <summary>
    /// Prepares the game set up before it. It clears ground IDs and building display lists,
    /// reapplies the time scale, totals train values into m_lAssetsT and caps the traveller lists.
    /// When not loading and m_sXML is set, it seeds buildings and reads the start files. It ends in
    /// state 16 if the clock is still short of 468503998, otherwise in 17.
    /// </summary>
    public unsafe void startGame_main2()
    {
        // The income and system windows of the game before are closed.
        m_bCInfo = 0;
        m_bCSystem = 0;
        clearGroundID();
        Building.clearDL();
        // An m_sba[5] above 2 selects primitive buildings with flag 1.
        byte dat = ((m_sba[5] > 2) ? ((byte)1) : ((byte)0));
        setPrimitiveBuilding(dat);
        initTimeScale();
        m_lAssetsT = 0L;
        for (int i = Train.size() - 1; i >= 0; i--)
        {
            if (Train.isValid(i) != 0)
            {
                m_lAssetsT += Train.getValue(i, getYM());
            }
        }
        // A 256-row map caps Route, Traveler, Transfer and Destination at 7000 entries, and any
        // other map at 32768; lists that are already longer are cut to the cap.
        if (Map.m_my == 256)
        {
            Route.m_max = 7000;
            Traveler.m_max = Route.m_max;
            Transfer.m_max = Traveler.m_max;
            Destination.m_max = Transfer.m_max;
        }
        else
        {
            Traveler.m_max = 32768;
            Route.m_max = Traveler.m_max;
            Transfer.m_max = Route.m_max;
            Destination.m_max = Transfer.m_max;
        }
        if (Destination.m_swaP.Length > Destination.m_max)
        {
            Destination.resize(Destination.m_max);
        }
        if (Transfer.m_swaP.Length > Transfer.m_max)
        {
            Transfer.resize(Transfer.m_max);
        }
        if (Route.m_sw.Length > Route.m_max)
        {
            Route.resize(Route.m_max);
        }
        renewBlockSize(0);
        putDT();
        putBalanceName();
        // When topography is loaded from m_sXML, buildings are scattered at random first, then the
        // optional rail and station data are applied, and the view switches to 3D. A loaded game
        // has its map already, so the start files go only into a new one.
        if (m_bLoad == 0 && m_sXML.length() != 0)
        {
            // These loops run from n down to 0 inclusive, so they build n + 1 buildings: a 256 by
            // 256 map gets 328 here and 14 in the loop below.
            for (int i = m_swa[0] * m_swa[1] / 200; i >= 0; i--)
            {
                constructBuilding(RND_get(m_swa[0]), RND_get(m_swa[1]), RND_get(2) + 28 + RND_get(2) * 12, -1);
            }

            for (int i = m_swa[0] * m_swa[1] / 5000; i >= 0; i--)
            {
                constructBuilding(RND_get(m_swa[0]), RND_get(m_swa[1]), RND_get(24) + 28, -1);
            }

            loadTopogr(m_sXML._toCP(), 0);
            if (m_sDXF.length() != 0)
            {
                loadRail(m_sDXF._toCP());
            }
            if (m_sCSV.length() != 0)
            {
                loadStation(m_sCSV._toCP());
            }
            m_b3DView = 1;
            // One view number per cell (0 none) for a click in this view to pick.
            m_swa3DView = new short[Map.m_my * Map.m_mx];
            m_swa[2] = 10;
            m_bCursorM = 0;
            m_sba[9] = 0;
            m_bPutDateTime = 0;
            to3D();
        }
        // State 16 leaves createScenario to run the clock forward; state 17 means the clock has
        // already reached the start.
        m_iState = ((468503998 - m_la[0] <= 0) ? 17 : 16);
        m_bRepaint = 1;
    }

    /// <summary>
    /// Runs the clock toward 468503998 in chunks of at most 5184000 units. It returns for a repaint
    /// each time the count of whole chunks left changes, so it must be called again until it
    /// finishes; it then sets the scenario fund and state 17. From 165888000 remaining, idx starts
    /// at 0 and drops to -1 after the first chunk.
    /// </summary>
    public void createScenario()
    {
        long remaining;
        while ((remaining = 468503998 - m_la[0]) > 0)
        {
            int idx = (int)(remaining / 5184000 - 32);
            if (m_iIdx != idx)
            {
                m_iIdx = idx;
                callPaint();
                return;
            }
            nextFrame((int)((remaining < 5184000) ? remaining : 5184000), 1);
        }
        // The fund is 400000 with m_sba[6] 0 and 100000 with m_sba[6] 1.
        setFund(400000 - m_sba[6] * 300000);
        m_iAccountWait = 0;
        m_bAccount = 0;
        m_bCStatus = 0;
        m_iState = 17;
        m_bRepaint = 1;
    }

    /// <summary>
    /// Rebuilds the rail list and sets m_iState to 18, so getDJFont now follows m_sba[16], then
    /// resizes. m_iVA becomes 15000 when m_sba[5] is 2 or more, while startGame_main2 uses "above
    /// 2" for buildings.
    /// </summary>
    public void startGame_main3()
    {
        Rail.renewPutList();
        m_iState = 18;
        wm_size();
        m_iVA = ((m_sba[5] >= 2) ? 15000 : 0);
    }
}
