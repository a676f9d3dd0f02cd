/*
 * Searches for a large set of arcs that can be drawn without crossings: it repeatedly builds a
 * randomised linear order of the vertices and improves it by swapping neighbouring positions while
 * that removes crossings. It then splits the arcs into a blue set and a red set, where no two arcs
 * in the same set cross under that order, plus a leftover pale set. Two arcs cross when their
 * endpoint positions interleave strictly, so arcs that share an endpoint never cross. Execute
 * builds the adjacency slices once and then loops: Grasp_Phase1, Grasp_Phase2, MakeSetUx with
 * MaxStableSet for blue, the same pair on the remaining arcs for red, then PostProcess and
 * SaveSolution. The loop keeps pi and invpi as inverse permutations; every array is
 * caller-allocated and indexed from 1.
 */
using System;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.PlanarSubGraph
{
    /// <summary>
    /// Conversion of the Planar Subgraph algorithm PLANS.
    /// </summary>
    internal static class FindPlanarSubGraph
    {
        /// <summary>
        /// Finds a large planar subgraph.
        /// </summary>
        public static bool Execute(
            int[] adj,
            double alpha,
            int[] arc1,
            int[] arc1r,
            int[] arc2,
            int[] arc2r,
            out double avggs,
            int[] bigw,
            int[] blue,
            int[] currnt,
            int[] deg,
            int[] deg0,
            out int errcnd,
            int[] extrem,
            ref int gs,
            int[] iniadj,
            int[] iniux,
            int[] invpi,
            int[] invred,
            ref int iter,
            int[] kset,
            int look4,
            int[] lstblu,
            int[] lstpal,
            int m,
            int[] mark,
            ref int maxgs,
            int maxitr,
            double maxrun,
            ref int mred,
            int n,
            ref int nblue,
            int[] nextux,
            out int nopblu,
            out int noppal,
            out int nopred,
            ref int npale,
            ref int nred,
            out int nstbl,
            int[] numarc,
            int[] nxtadj,
            int[] optblu,
            int[] optcol,
            out int optitr,
            int[] optpal,
            int[] optprm,
            int[] optred,
            int[] pale,
            int[] pi,
            int[] point,
            int[] ptrnod,
            int[] rcl,
            int[] red,
            out double runtim,
            int seed,
            int[] sset,
            int[] stable,
            int[] stack,
            int[] stack2,
            int[] ux,
            int[] vrtex,
            int[] w)
        {
            errcnd = 0;
            int mred2;
            int m2 = m * m;
            double sum1;
            double sum2;
            int maxux;
            int np1 = n + 1;
            int mp1 = m + 1;
            int mt2 = m * 2;
            // sum1 is taken before the adjacency build, so runtim and the maxrun limit include
            // that build time.
            var timer = NgStopwatch.StartNew();
            sum1 = timer.ElapsedSeconds;
            runtim = 0.0;

            //****  BUILD GRAPH DATA STRUCTURES
            BuildGraphStructures(
                arc1,
                arc2,
                deg0,
                extrem,
                m,
                mt2,
                n,
                np1,
                numarc,
                ptrnod
            );

            //****  MAIN LOOP BEGINS  ****
            maxgs = -1;
            // avggs is only a running sum of gs over the iterations; it is not divided here.
            avggs = 0.0;
            nstbl = 0;
            nopblu = 0;
            nopred = 0;
            optitr = 0;
            // A single generator serves every iteration, so each iteration draws the next values
            // instead of restarting the sequence.
            int iseed = seed;
            var rng = new i2.Notebook.NuGraphJ.Numerics.Maths.SchrageRandom(iseed);
            for (int itr = 1; itr <= maxitr; itr++)
            {
                // iter exposes the current iteration number so that SaveSolution can record it as
                // optitr.
                iter = itr;
                //**  PHASE 1: GRASP CONSTRUCTION
                Grasp_Phase1(
                    alpha,
                    deg,
                    deg0,
                    extrem,
                    invpi,
                    mt2,
                    n,
                    np1,
                    pi,
                    ptrnod,
                    rcl,
                    rng
                );
                //**  PHASE 2: LOCAL SEARCH
                Grasp_Phase2(
                    arc1,
                    arc2,
                    invpi,
                    m,
                    mt2,
                    n,
                    np1,
                    numarc,
                    pi,
                    ptrnod
                );
                // First pass over all m arcs: for each arc, list the arcs whose span in the
                // current order lies inside its own span.
                MakeSetUx(
                    arc1, arc2,
                    iniux,
                    m, m2,
                    out maxux,
                    n,
                    nextux,
                    pi,
                    ux
                );
                // Picks from all m arcs a set in which no two arcs cross; MakeBlueSet takes this
                // set as blue.
                MaxStableSet(
                    adj,
                    arc1,
                    arc2,
                    bigw,
                    currnt,
                    iniadj,
                    iniux,
                    kset,
                    m,
                    m2,
                    mark,
                    mp1,
                    n,
                    nextux,
                    ref nstbl,
                    nxtadj,
                    pi,
                    point,
                    sset,
                    stable,
                    stack,
                    stack2,
                    ux,
                    vrtex,
                    w
                );
                // Blue arcs are removed, and the remaining arcs are renumbered 1..mred into
                // arc1r/arc2r, with invred mapping each new number back to the original arc.
                MakeBlueSet(
                    arc1,
                    arc1r,
                    arc2,
                    arc2r,
                    blue,
                    invred,
                    m,
                    out mred,
                    out mred2,
                    out nblue,
                    stable
                );
                // Second pass on the reduced arcs only, so red is always drawn from arcs that are
                // not blue.
                MakeSetUx(
                    arc1r, arc2r,
                    iniux,
                    mred,
                    mred2,
                    out maxux,
                    n,
                    nextux,
                    pi,
                    ux
                );
                // stable now holds reduced arc numbers, which is why MakeRedSet has to translate
                // them through invred.
                MaxStableSet(
                    adj,
                    arc1r,
                    arc2r,
                    bigw,
                    currnt,
                    iniadj,
                    iniux,
                    kset,
                    mred,
                    mred2,
                    mark,
                    mp1,
                    n,
                    nextux,
                    ref nstbl,
                    nxtadj,
                    pi,
                    point,
                    sset,
                    stable,
                    stack,
                    stack2,
                    ux,
                    vrtex,
                    w
                );
                // Splits the reduced arcs into red (the stable ones) and pale (the rest), so blue,
                // red and pale together cover every arc exactly once.
                MakeRedSet(
                    invred,
                    m,
                    mred,
                    out npale,
                    out nred,
                    pale,
                    red,
                    stable
                );
                // Tries to move pale arcs into blue; gs comes back as nblue + nred for this
                // iteration.
                PostProcess(
                    arc1,
                    arc2,
                    ref avggs,
                    blue,
                    ref gs,
                    lstblu,
                    lstpal,
                    m,
                    n,
                    ref nblue,
                    ref npale,
                    ref nred,
                    pale,
                    pi,
                    red
                );
                // The test is strict, so a tie keeps the earlier iteration's solution; because
                // maxgs starts at -1, the first iteration is always saved.
                if (gs > maxgs)
                {
                    SaveSolution(
                        blue,
                        gs,
                        invpi,
                        iter,
                        m,
                        out maxgs,
                        n,
                        nblue,
                        out nopblu,
                        out nopred,
                        nred,
                        optblu,
                        out optitr,
                        optprm,
                        optred,
                        pi,
                        red
                    );
                }
                sum2 = timer.ElapsedSeconds;
                runtim = sum2 - sum1;
                // The loop stops early when every arc is placed, when the target look4 is reached,
                // or when maxrun is positive and has elapsed; otherwise it runs for maxitr
                // iterations.
                if (maxgs == m || maxgs >= look4 || (maxrun > 0.0 && runtim >= maxrun))
                    break;
            }
            //****  MAIN LOOP ENDS  ****
            CompleteEdgeColouring(
                m,
                nopblu,
                out noppal,
                nopred,
                optblu,
                optcol,
                optpal,
                optred
            );
            return true;
        }

        /// <summary>
        /// Builds a packed adjacency: the entries of vertex i occupy ptrnod[i]..ptrnod[i+1]-1, with
        /// numarc holding the arc and extrem the other endpoint. For example, if vertex 1 has arcs
        /// 2 and 5, entries 1 and 2 belong to it and ptrnod[2] = 3. The scan costs n·m.
        /// </summary>
        private static void BuildGraphStructures(
           int[] arc1,
           int[] arc2,
           int[] deg0,
           int[] extrem,
           int m,
           int mt2,
           int n,
           int np1,
           int[] numarc,
           int[] ptrnod)
        {
            int i, j, j1, j2;
            int k = 0;
            j2 = 0;
            for (i = 1; i <= n; i++)
            {
                for (j1 = 1; j1 <= m; j1++)
                {
                    j = 0;
                    if (arc1[j1] == i) j = arc2[j1];
                    if (arc2[j1] == i) j = arc1[j1];
                    // j stays 0 for an arc not touching i, which relies on vertices being numbered
                    // from 1. A self-loop sets j = i twice and still gives one entry.
                    if (j == 0) continue;
                    k++;
                    numarc[k] = j1;
                    extrem[k] = j;
                }
                ptrnod[i] = j2 + 1;
                j2 = k;
            }
            // ptrnod[n+1] is a sentinel, so ptrnod[i+1] - ptrnod[i] gives the degree of every
            // vertex, including vertex n.
            ptrnod[n + 1] = j2 + 1;
            for (i = 1; i <= n; i++)
            {
                deg0[i] = ptrnod[i + 1] - ptrnod[i];
            }
        }

        /// <summary>
        /// Builds the order randomly and greedily. Each step keeps a restricted candidate list
        /// (rcl) of vertices whose residual degree (links to unplaced vertices) is at most min +
        /// alpha·(max − min), and picks one of them at random. With alpha = 0 only minimum-degree
        /// vertices qualify; with alpha = 1 every candidate does.
        /// </summary>
        private static void Grasp_Phase1(
           double alpha,
           int[] deg,
           int[] deg0,
           int[] extrem,
           int[] invpi,
           int mt2,
           int n,
           int np1,
           int[] pi,
           int[] ptrnod,
           int[] rcl,
           i2.Notebook.NuGraphJ.Numerics.Maths.SchrageRandom rng)
        {
            int k;
            int minval;
            int maxval;
            int vertex;
            int rcltop;
            int i;
            int j;
            int l;
            int avglen;
            int vv;

            // deg is a working copy; a placed vertex gets -1, which excludes it from every later
            // scan.
            CopyIntegerArray(n, deg0, deg); // deg = deg0

            minval = deg[1]; maxval = deg[1];
            for (i = 2; i <= n; i++)
            {
                vv = deg[i];
                if (vv > maxval) { maxval = vv; }
                else if (vv < minval) { minval = vv; }
            }
            // Example: with degrees from 2 to 5 and alpha = 0.5, the threshold is (int)(1.5 + 2) =
            // 3, so vertices of degree at most 3 enter the list.
            avglen = (int)(alpha * (maxval - minval) + (double)minval);
            rcltop = 0;
            for (i = 1; i <= n; i++)
            {
                if (deg[i] <= avglen)
                {
                    rcltop++;
                    rcl[rcltop] = i;
                }
            }
            j = rng.RandomInt(rcltop);
            vertex = rcl[j];
            pi[vertex] = 1;
            invpi[1] = vertex;
            // Once a vertex is placed, each neighbour loses one residual degree. A neighbour that
            // is already placed just goes further below zero and stays excluded.
            deg[vertex] = -1;
            for (l = ptrnod[vertex]; l < ptrnod[vertex + 1]; l++)
            {
                k = extrem[l];
                deg[k] -= 1;
            }
            // Positions 2..n-1 are filled here; after n-1 placements exactly one vertex is still
            // unplaced, and the final loop gives it position n.
            for (i = 2; i <= n - 1; i++)
            {
                // The sentinels n+1 and -1 mean that maxval stays -1 when the last placed vertex
                // has no unplaced neighbour.
                minval = n + 1;
                maxval = -1;
                for (l = ptrnod[vertex]; l < ptrnod[vertex + 1]; l++)
                {
                    k = extrem[l];
                    vv = deg[k];
                    if (vv < 0) continue;
                    if (vv > maxval) { maxval = vv; }
                    if (vv < minval) { minval = vv; }
                }
                // Candidates come from the unplaced neighbours of the vertex just placed, so the
                // order tends to follow arcs. The list is never empty, because the threshold is
                // never below minval. If no neighbour is unplaced, the candidates come from all
                // unplaced vertices.
                if (maxval >= 0)
                {
                    avglen = (int)(alpha * (maxval - minval) + (double)minval);
                    rcltop = 0;
                    for (l = ptrnod[vertex]; l < ptrnod[vertex + 1]; l++)
                    {
                        k = extrem[l];
                        vv = deg[k];
                        if (vv < 0 || vv > avglen) continue;
                        rcltop++;
                        rcl[rcltop] = k;
                    }
                }
                else
                {
                    minval = n + 1;
                    maxval = -1;
                    for (j = 1; j <= n; j++)
                    {
                        vv = deg[j];
                        if (vv < 0) continue;
                        // As in the neighbour scan, minval starts at n+1 here, so both bounds are
                        // tested for every value before the threshold is computed.
                        if (vv > maxval) { maxval = vv; }
                        if (vv < minval) { minval = vv; }
                    }
                    avglen = (int)(alpha * (maxval - minval) + (double)minval);
                    rcltop = 0;
                    for (j = 1; j <= n; j++)
                    {
                        vv = deg[j];
                        if (vv < 0 || vv > avglen) continue;
                        rcltop++;
                        rcl[rcltop] = j;
                    }
                }
                j = rng.RandomInt(rcltop);
                vertex = rcl[j];
                pi[vertex] = i;
                invpi[i] = vertex;
                deg[vertex] = -1;
                for (l = ptrnod[vertex]; l < ptrnod[vertex + 1]; l++)
                {
                    k = extrem[l];
                    deg[k] -= 1;
                }
            }
            for (i = 1; i <= n; i++)
            {
                if (deg[i] < 0) continue;
                pi[i] = n;
                invpi[n] = i;
                break;
            }

        }

        /// <summary>
        /// First-improvement local search over the order. It tries swapping each pair of vertices
        /// in adjacent positions, keeps a swap only when it strictly lowers the crossings, and
        /// repeats full passes until a pass keeps no swap.
        /// </summary>
        private static void Grasp_Phase2(
            int[] arc1,
            int[] arc2,
            int[] invpi,
            int m,
            int mt2,
            int n,
            int np1,
            int[] numarc,
            int[] pi,
            int[] ptrnod)
        {
            int v1;
            int v2;
            int g;
            int gain;
            int counter;
            int c = CrossArcCount(arc1, arc2, m, n, pi);
            do
            {
                counter = 0;
                for (v1 = 1; v1 <= n - 1; v1++)
                {
                    v2 = invpi[v1];
                    g = invpi[v1 + 1];
                    // CrossArcGain leaves the swap applied. A gain of 0 or more means no fewer
                    // crossings, so the swap is undone; this means ties are undone too.
                    gain = CrossArcGain(arc1, arc2, invpi, m, mt2, n, np1, numarc, pi, ptrnod, v2, g);
                    if (gain >= 0)
                    {
                        SwapNodes(invpi, n, pi, v2, g);
                        continue;
                    }
                    c += gain;
                    // A kept swap forces another full pass, because it can create new improving
                    // swaps at earlier positions.
                    counter = 1;
                }
            } while (counter == 1);
        }

        /// <summary>
        /// Counts, in m²/2 pair tests, the arc pairs whose endpoint positions interleave. For
        /// example, (1,3) and (2,4) cross because 1&lt;2&lt;3&lt;4, while (1,3) and (3,5) share
        /// position 3 and fail the strict test.
        /// </summary>
        private static int CrossArcCount(int[] arc1, int[] arc2, int m, int n, int[] pi)
        {
            // Count the number of crossing arcs

            int counter = 0;
            int arc1j;
            int arc2j;
            int arc1k;
            int arc2k;
            int a1;
            int a2;
            int a11;
            int a22;
            for (int i = 1; i <= m - 1; i++)
            {
                for (int k = i + 1; k <= m; k++)
                {
                    arc1j = pi[arc1[i]];
                    arc2j = pi[arc2[i]];
                    arc1k = pi[arc1[k]];
                    arc2k = pi[arc2[k]];
                    a1 = Math.Min(arc1j, arc2j);
                    a2 = Math.Max(arc1j, arc2j);
                    a11 = Math.Min(arc1k, arc2k);
                    a22 = Math.Max(arc1k, arc2k);
                    if ((a1 < a11 && a11 < a2 && a2 < a22) ||
                        (a11 < a1 && a1 < a22 && a22 < a2))
                    {
                        counter++;
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// Returns the change in crossings caused by swapping v1 and v2. Only arcs incident to v1
        /// or v2 have endpoints that move, so it counts crossings between every arc and the arcs at
        /// v1 or v2 before the swap (count1) and after it (count2). It returns count2 − count1, so
        /// a negative value means fewer crossings. The swap is still in effect on return.
        /// </summary>
        private static int CrossArcGain(
            int[] arc1,
            int[] arc2,
            int[] invpi,
            int m,
            int mt2,
            int n,
            int np1,
            int[] numarc,
            int[] pi,
            int[] ptrnod,
            int v1,
            int v2
            )
        {
            int cc;
            int b1;
            int b2;
            int a1;
            int a2;
            int b11;
            int b22;
            int a11;
            int a22;
            int count1;
            int count2;

            count1 = 0;
            count2 = 0;

            int k;
            int l;
            int ll;
            for (k = 1; k <= m; k++)
            {
                for (l = ptrnod[v1]; l < ptrnod[v1 + 1]; l++)
                {
                    ll = numarc[l];
                    b1 = pi[arc1[k]];
                    b2 = pi[arc2[k]];
                    a1 = pi[arc1[ll]];
                    a2 = pi[arc2[ll]];
                    b11 = Math.Min(b1, b2);
                    b22 = Math.Max(b1, b2);
                    a11 = Math.Min(a1, a2);
                    a22 = Math.Max(a1, a2);
                    if ((b11 < a11 && a11 < b22 && b22 < a22) ||
                        (a11 < b11 && b11 < a22 && a22 < b22))
                    {
                        count1++;
                    }
                }
                // Arcs incident to v1 are skipped against v2's arcs, which is the same pair
                // selection the after-count uses.
                if (arc1[k] != v1 && arc2[k] != v1)
                {
                    for (l = ptrnod[v2]; l < ptrnod[v2 + 1]; l++)
                    {
                        ll = numarc[l];
                        b1 = pi[arc1[k]];
                        b2 = pi[arc2[k]];
                        a1 = pi[arc1[ll]];
                        a2 = pi[arc2[ll]];
                        b11 = Math.Min(b1, b2);
                        b22 = Math.Max(b1, b2);
                        a11 = Math.Min(a1, a2);
                        a22 = Math.Max(a1, a2);
                        if ((b11 < a11 && a11 < b22 && b22 < a22) ||
                            (a11 < b11 && b11 < a22 && a22 < b22))
                        {
                            count1++;
                        }
                    }
                }
            }
            // The positions are swapped here and not restored; Grasp_Phase2 decides whether to
            // swap back.
            SwapNodes(invpi, n, pi, v1, v2);
            // The after-count skips the same pairs as the before-count, so the before and after
            // totals are counted the same way.
            for (k = 1; k <= m; k++)
            {
                for (l = ptrnod[v1]; l < ptrnod[v1 + 1]; l++)
                {
                    ll = numarc[l];
                    b1 = pi[arc1[k]];
                    b2 = pi[arc2[k]];
                    a1 = pi[arc1[ll]];
                    a2 = pi[arc2[ll]];
                    b11 = Math.Min(b1, b2);
                    b22 = Math.Max(b1, b2);
                    a11 = Math.Min(a1, a2);
                    a22 = Math.Max(a1, a2);
                    if ((b11 < a11 && a11 < b22 && b22 < a22) ||
                        (a11 < b11 && b11 < a22 && a22 < b22))
                    {
                        count2++;
                    }
                }
                if (arc1[k] == v1 || arc2[k] == v1) continue;
                for (l = ptrnod[v2]; l < ptrnod[v2 + 1]; l++)
                {
                    ll = numarc[l];
                    b1 = pi[arc1[k]];
                    b2 = pi[arc2[k]];
                    a1 = pi[arc1[ll]];
                    a2 = pi[arc2[ll]];
                    b11 = Math.Min(b1, b2);
                    b22 = Math.Max(b1, b2);
                    a11 = Math.Min(a1, a2);
                    a22 = Math.Max(a1, a2);
                    if ((b11 < a11 && a11 < b22 && b22 < a22) ||
                        (a11 < b11 && b11 < a22 && a22 < b22))
                    {
                        count2++;
                    }
                }
            }
            cc = count2 - count1;
            return cc;
        }

        /// <summary>
        /// Exchanges the positions of v1 and v2 and updates invpi so both arrays stay inverse
        /// permutations. For example, pi[v1] = 3 and pi[v2] = 4 become 4 and 3, and invpi[3] and
        /// invpi[4] swap vertices.
        /// </summary>
        private static void SwapNodes(int[] invpi, int n, int[] pi, int v1, int v2)
        {
            int k = pi[v1];
            int l = pi[v2];
            invpi[k] = v2;
            invpi[l] = v1;
            pi[v1] = l;
            pi[v2] = k;
        }

        /// <summary>
        /// Builds singly linked lists in ux/nextux. Cells 1..m form a root list of every arc,
        /// reached through iniux[m+1]. Cells from m+1 onward hold, for each arc j, the arcs whose
        /// span under the order lies inside j's span, headed by iniux[j]. maxux returns the last
        /// cell used.
        /// </summary>
        private static void MakeSetUx(
            int[] arc1,
            int[] arc2,
            int[] iniux,
            int m,
            int m2,
            out int maxux,
            int n,
            int[] nextux,
            int[] pi,
            int[] ux
            )
        {
            // With no arcs, no list is built, and MaxStableSet returns at once for m == 0.
            if (m == 0)
            {
                maxux = 0;
                return;
            }
            iniux[m + 1] = m;
            int j;
            for (j = 1; j <= m; j++) { iniux[j] = 0; }
            for (j = 1; j <= m; j++)
            {
                ux[j] = j;
                // Cell j links to cell j-1, so walking from cell m visits arcs m, m-1, ..., 1 and
                // ends at 0.
                nextux[j] = j - 1;
            }
            int k;
            int p = m + 1;
            for (j = 1; j <= m; j++)
            {
                int x = arc1[j];
                int y = arc2[j];
                int v1 = pi[x];
                int v2 = pi[y];
                int v11 = Math.Min(v1, v2);
                int v22 = Math.Max(v1, v2);
                for (k = 1; k <= m; k++)
                {
                    if (j == k) continue;
                    int q = arc1[k];
                    int r = arc2[k];
                    int w1 = pi[q];
                    int w2 = pi[r];
                    int w11 = Math.Min(w1, w2);
                    int w22 = Math.Max(w1, w2);
                    // The containment test is inclusive. If j spans positions (2,7), an arc k at
                    // (2,5) is listed under j but one at (1,5) is not. Parallel arcs list each
                    // other.
                    if (w11 < v11 || w22 > v22) continue;
                    // New cells are prepended, so each list runs in the reverse order of k.
                    nextux[p] = iniux[j];
                    ux[p] = k;
                    iniux[j] = p;
                    p++;
                }
            }
            maxux = p - 1;
        }

        /// <summary>
        /// Performs an iterative depth-first walk over the containment lists, bottom-up. Each arc u
        /// gets a row sset[u] of arcs chosen inside it, including u itself, and w[u] counts them.
        /// For each arc whose children are finished, it runs MaxWeightClique on those children to
        /// find a heaviest chain of spans that do not overlap, and merges that chain's rows into u.
        /// At the root list, the chain's rows give the result in stable.
        /// </summary>
        private static void MaxStableSet(
            int[] adj,
            int[] arc1,
            int[] arc2,
            int[] bigw,
            int[] currnt,
            int[] iniadj,
            int[] iniux,
            int[] kset,
            int m,
            int m2,
            int[] mark,
            int mp1,
            int n,
            int[] nextux,
            ref int nstbl,
            int[] nxtadj,
            int[] pi,
            int[] point,
            int[] sset,
            int[] stable,
            int[] stack,
            int[] stack2,
            int[] ux,
            int[] vrtex,
            int[] w)
        {
            int i;
            int j;
            int g;
            if (m == 0)
            {
                nstbl = 0;
                return;
            }
            // sset is an m×m row-major matrix in which row u is a 0/1 membership set. w[u] == 0
            // also means arc u has not been visited yet.
            for (i = 1; i <= m; i++)
            {
                w[i] = 0;
                for (j = 1; j <= m; j++)
                {
                    sset[m * (i - 1) + j] = 0;
                }
            }
            int k;
            int l;
            int x;
            int p = 0;
            int o = iniux[m + 1];
            p++;
            // A cell value of 0 on the stack stands for the root list; popping it in phase2
            // triggers the final chain and the exit.
            stack[p] = 0;
            // z = 1 is set only right after descending into an arc. Reaching the end of a list
            // with z == 1 therefore means that arc contains no other arc.
            int z = 2;
            while (true)
            {
                bool gotoPhase1 = true;
                bool phase1 = false;
                bool phase2 = false;
                if (o == 0)
                {
                    if (z == 1)
                    {
                        gotoPhase1 = false;
                        phase1 = true;
                    }
                    else
                    {
                        gotoPhase1 = false;
                        phase2 = true;
                    }
                }
                if (gotoPhase1)
                {
                    l = ux[o];
                    // On the first visit an arc counts itself, then the walk descends into the
                    // arcs it contains.
                    if (w[l] == 0)
                    {
                        sset[m * (l - 1) + l] = 1;
                        w[l] = 1;
                        p++;
                        stack[p] = o;
                        o = iniux[l];
                        z = 1;
                        continue;
                    }
                    // An arc that was already visited is skipped; its row is already final or in
                    // progress.
                    o = nextux[o];
                    z = 0;
                    continue;
                }
                if (phase1)
                {
                    // This pops a leaf arc, whose weight of 1 is final, and moves on in its
                    // parent's list. If the list ends there, the walk falls into phase2 to finish
                    // the parent.
                    o = stack[p];
                    p--;
                    o = nextux[o];
                    if (o == 0)
                    {
                        phase2 = true;
                    }
                    else
                    {
                        continue;
                    }
                }
                if (phase2)
                {
                    // Pops the arc whose list is now fully processed, or 0 for the root.
                    o = stack[p];
                    p--;
                    x = 0;
                    if (o == 0)
                    {
                        for (i = m; i != 0; i = nextux[i])
                        {
                            x++;
                            vrtex[x] = ux[i];
                        }
                    }
                    else
                    {
                        for (i = iniux[ux[o]]; i != 0; i = nextux[i])
                        {
                            x++;
                            vrtex[x] = ux[i];
                        }
                    }
                    for (i = 1; i <= m; i++)
                    {
                        iniadj[i] = 0;
                    }
                    int b = 1;
                    // Links a to d when d starts at or after a ends, so d lies wholly to the
                    // right. For example, a at (2,4) links to d at (4,6) but not to d at (3,6).
                    // This gives an acyclic graph whose paths are sets of spans that do not
                    // overlap.
                    for (i = 1; i <= x; i++)
                    {
                        int a = vrtex[i];
                        int a1 = pi[arc1[a]];
                        int a2 = pi[arc2[a]];
                        int azz = Math.Max(a1, a2);
                        for (k = 1; k <= x; k++)
                        {
                            int d = vrtex[k];
                            if (a == d) continue;
                            int d1 = pi[arc1[d]];
                            int d2 = pi[arc2[d]];
                            int dzz = Math.Min(d1, d2);
                            if (dzz < azz) continue;
                            nxtadj[b] = iniadj[a];
                            adj[b] = d;
                            iniadj[a] = b;
                            b++;
                        }
                        currnt[a] = iniadj[a];
                    }
                    MaxWeightClique(
                        adj, bigw,
                        currnt,
                        iniadj,
                        kset,
                        m,
                        m2,
                        mark,
                        mp1,
                        out g,
                        x,
                        nxtadj,
                        point,
                        stack2,
                        vrtex,
                        w
                    );
                    // At the root, kset already holds the final chain, so the walk stops here.
                    if (o == 0) break;
                    int q = ux[o];
                    // Merges the rows of the chain arcs into row q, counting only new members. If
                    // q's row is {q} and the chain rows are {3,4} and {6}, then w[q] becomes 4.
                    for (i = 1; i <= g; i++)
                    {
                        int u = kset[i];
                        for (int v = 1; v <= m; v++)
                        {
                            if (sset[m * (q - 1) + v] == 0 && sset[m * (u - 1) + v] == 1)
                            {
                                w[q]++;
                                sset[m * (q - 1) + v] = 1;
                            }
                        }
                    }
                    z = 0;
                    o = nextux[o];
                }
            }
            // stable becomes the union of the root chain's rows, and nstbl is its size.
            nstbl = 0;
            for (i = 1; i <= m; i++)
            {
                stable[i] = 0;
            }
            for (i = 1; i <= g; i++)
            {
                int u = kset[i];
                for (int v = 1; v <= m; v++)
                {
                    if (stable[v] == 0 && sset[m * (u - 1) + v] == 1)
                    {
                        stable[v] = 1;
                        nstbl++;
                    }
                }
            }
        }


        /// <summary>
        /// Finds a heaviest path in the graph built by MaxStableSet. Explore fills bigw[v] with the
        /// heaviest weight of a path starting at v, and point[v] with the next vertex on it. The
        /// start vertex with the largest bigw is then followed through point to collect the path
        /// into kset, with its length in nkset.
        /// </summary>
        private static void MaxWeightClique(
            int[] adj,
            int[] bigw,
            int[] currnt,
            int[] iniadj,
            int[] kset,
            int m,
            int m2,
            int[] mark,
            int mp1,
            out int nkset,
            int nv,
            int[] nxtadj,
            int[] point,
            int[] stack2,
            int[] vrtex,
            int[] w
            )
        {
            int maxval;
            int vx = 0;
            nkset = 0;
            for (int i = 1; i <= m; i++) { mark[i] = 0; }
            int k;
            for (int i = 1; i <= nv; i++)
            {
                k = vrtex[i];
                if (mark[k] != 0) continue;
                Explore(
                    adj, bigw,
                    currnt,
                    iniadj,
                    m,
                    m2,
                    mark,
                    mp1,
                    nxtadj,
                    point,
                    stack2,
                    k,
                    w
                );
            }
            // The strict comparison picks the first vertex in vrtex order when weights tie.
            maxval = 0;
            for (int i = 1; i <= nv; i++)
            {
                k = vrtex[i];
                if (bigw[k] <= maxval) continue;
                maxval = bigw[k];
                vx = k;
            }
            do
            {
                nkset++;
                kset[nkset] = vx;
                vx = point[vx];
            } while (vx != 0);
        }

        /// <summary>
        /// Runs an iterative depth-first search with stack2 from v, using currnt[x] as each
        /// vertex's cursor into its adjacency list. A vertex is finished only after all its
        /// successors are, and then bigw[x] = w[x] + the best successor's bigw, with point[x] set
        /// to that successor.
        /// </summary>
        private static void Explore(
            int[] adj,
            int[] bigw,
            int[] currnt,
            int[] iniadj,
            int m,
            int m2,
            int[] mark,
            int mp1,
            int[] nxtadj,
            int[] point,
            int[] stack2,
            int v,
            int[] w
            )
        {
            int w2;
            int maxval;
            int z = 0;
            int v2;
            int i;
            int k = 0;
            mark[v] = 1;
            k++;
            stack2[k] = v;
            while (k != 0)
            {
                v = stack2[k];
                // A vertex with no successors finishes at once with its own weight and no next
                // vertex.
                if (iniadj[v] != 0)
                {
                    v2 = currnt[v];
                    if (v2 != 0)
                    {
                        i = adj[v2];
                        if (mark[i] == 0)
                        {
                            mark[i] = 1;
                            k++;
                            stack2[k] = i;
                        }
                        // The cursor moves forward even when the successor was already marked, so
                        // each edge is examined once.
                        currnt[v] = nxtadj[currnt[v]];
                    }
                    else
                    {
                        // All successors of v are finished here, so their bigw values are final.
                        maxval = 0;
                        for (i = iniadj[v]; i != 0; i = nxtadj[i])
                        {
                            w2 = bigw[adj[i]];
                            if (w2 > maxval)
                            {
                                maxval = w2;
                                z = adj[i];
                            }
                        }
                        bigw[v] = w[v] + maxval;
                        point[v] = z;
                        k--;
                    }
                }
                else
                {
                    bigw[v] = w[v];
                    point[v] = 0;
                    k--;
                }
            }
        }

        /// <summary>
        /// Collects the stable arcs as blue and copies the remaining arcs into the reduced arrays,
        /// keeping their original order. mred2 = mred² matches the reduced size of sset's square
        /// layout.
        /// </summary>
        private static void MakeBlueSet(
            int[] arc1,
            int[] arc1r,
            int[] arc2,
            int[] arc2r,
            int[] blue,
            int[] invred,
            int m,
            out int mred,
            out int mred2,
            out int nblue,
            int[] stable)
        {
            nblue = 0;
            int k;
            for (k = 1; k <= m; k++)
            {
                if (stable[k] == 1)
                {
                    nblue++;
                    blue[nblue] = k;
                }
            }
            mred = 0;
            for (k = 1; k <= m; k++)
            {
                if (stable[k] == 1) continue;
                mred++;
                arc1r[mred] = arc1[k];
                arc2r[mred] = arc2[k];
                invred[mred] = k;
            }
            mred2 = mred * mred;
        }

        /// <summary>
        /// stable[k] here refers to reduced arc k. Stable reduced arcs become red and the others
        /// pale, both stored as original arc numbers through invred.
        /// </summary>
        private static void MakeRedSet(
            int[] invred,
            int m,
            int mred,
            out int npale,
            out int nred,
            int[] pale,
            int[] red,
            int[] stable
            )
        {
            nred = 0;
            npale = 0;
            int k;
            for (k = 1; k <= mred; k++)
            {
                if (stable[k] == 1)
                {
                    nred++;
                    red[nred] = invred[k];
                    continue;
                }
                npale++;
                pale[npale] = invred[k];
            }
        }

        /// <summary>
        /// For each pale arc k, it collects the blue arcs that cross k. If none of those crosses a
        /// red arc, it moves them all to red and puts k in blue, so red gains no crossing pair and
        /// k crosses no remaining blue arc. Passes repeat until one accepts nothing, because each
        /// move changes the blue and red sets that later tests depend on.
        /// </summary>
        private static void PostProcess(
            int[] arc1,
            int[] arc2,
            ref double avggs,
            int[] blue,
            ref int gs,
            int[] lstblu,
            int[] lstpal,
            int m,
            int n,
            ref int nblue,
            ref int npale,
            ref int nred,
            int[] pale,
            int[] pi,
            int[] red
        )
        {
            while (true)
            {
                int kk = 0;
                for (int g = 1; g <= npale; g++)
                {
                    bool noGo = false;
                    int k = pale[g];
                    int s = 0;
                    for (int h = 1; h <= nblue; h++)
                    {
                        int l = blue[h];
                        int p = pi[arc1[k]];
                        int q = pi[arc2[k]];
                        int a = Math.Min(p, q);
                        int b = Math.Max(p, q);
                        p = pi[arc1[l]];
                        q = pi[arc2[l]];
                        int c = Math.Min(p, q);
                        int d = Math.Max(p, q);
                        if ((a < c && c < b && b < d) || ((c < a && a < d && d < b)))
                        {
                            for (int i = 1; i <= nred; i++)
                            {
                                int o = red[i];
                                p = pi[arc1[o]];
                                q = pi[arc2[o]];
                                int e = Math.Min(p, q);
                                int f = Math.Max(p, q);
                                // A single crossing between a blue arc and red rejects k, and the
                                // partial lstblu list is dropped.
                                if ((c < e && e < d && d < f) || (e < c && c < f && f < d))
                                {
                                    noGo = true;
                                    break;
                                }
                            }
                            if (noGo) { break; }
                            s++;
                            lstblu[s] = l;
                        }
                    }
                    if (!noGo)
                    {
                        // Each displaced blue arc is found, added to red, and removed from blue by
                        // shifting the tail left, which keeps blue packed from index 1.
                        for (int h = 1; h <= s; h++)
                        {
                            int l = lstblu[h];
                            int i;
                            for (i = 1; i <= nblue; i++)
                            {
                                if (blue[i] == l) break;
                            }
                            nred++;
                            red[nred] = l;
                            for (int j = i; j <= nblue - 1; j++)
                            {
                                blue[j] = blue[j + 1];
                            }
                            nblue--;
                        }
                        // Each accepted k raises nblue + nred by exactly one, since the displaced
                        // arcs stay counted in red.
                        nblue++;
                        blue[nblue] = k;
                        kk++;
                        lstpal[kk] = k;
                    }
                }
                if (kk == 0) break;
                // Accepted arcs are removed from pale only after the pass, so the g loop above
                // never runs over a shifting list.
                for (int h = 1; h <= kk; h++)
                {
                    int l = lstpal[h];
                    int i;
                    for (i = 1; i <= npale; i++)
                    {
                        if (pale[i] == l) break;
                    }
                    for (int j = i; j <= npale - 1; j++)
                    {
                        pale[j] = pale[j + 1];
                    }
                    npale--;
                }
            }
            // gs is this iteration's count of placed arcs and is added to the running sum in
            // avggs.
            gs = nblue + nred;
            avggs = avggs + gs;
        }

        /// <summary>
        /// Records the best solution: the blue and red arc lists, their sizes, the iteration, and
        /// the vertex order pi as optprm.
        /// </summary>
        private static void SaveSolution(
            int[] blue,
            int gs,
            int[] invpi,
            int iter,
            int m,
            out int maxgs,
            int n,
            int nblue,
            out int nopblu,
            out int nopred,
            int nred,
            int[] optblu,
            out int optitr,
            int[] optprm,
            int[] optred,
            int[] pi,
            int[] red
        )
        {
            nopblu = nblue;
            nopred = nred;
            maxgs = gs;
            optitr = iter;
            CopyIntegerArray(nblue, blue, optblu);
            CopyIntegerArray(nred, red, optred);
            CopyIntegerArray(n, pi, optprm);
        }

        /// <summary>
        /// Writes a colour per arc: 1 for red, 2 for blue and 0 for unplaced. The pale arcs are
        /// then listed in optpal and counted in noppal. Blue is written after red, so an arc in
        /// both lists ends up as 2.
        /// </summary>
        private static void CompleteEdgeColouring(
            int m,
            int nopblu,
            out int noppal,
            int nopred,
            int[] optblu,
            int[] optcol,
            int[] optpal,
            int[] optred
        )
        {
            int k;
            for (k = 1; k <= m; k++)
            {
                optcol[k] = 0;
            }
            int i;
            for (i = 1; i <= nopred; i++)
            {
                k = optred[i];
                optcol[k] = 1;
            }
            for (i = 1; i <= nopblu; i++)
            {
                k = optblu[i];
                optcol[k] = 2;
            }
            noppal = 0;
            for (k = 1; k <= m; k++)
            {
                if (optcol[k] != 0) continue;
                noppal++;
                optpal[noppal] = k;
            }
        }

        /// <summary>
        /// Copies elements 1..n of x into y; index 0 is not touched.
        /// </summary>
        private static void CopyIntegerArray(int n, int[] x, int[] y)
        {
            for (int i = 1; i <= n; i++) { y[i] = x[i]; }
        }
    }
}
