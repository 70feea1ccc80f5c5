/*
 * Builds the ordered list of archive types that a device offers from a CIdentification, and looks
 * archives up by translated name or by numeric type. The constructor tests device families in a
 * fixed sequence and returns from the first branch that matches, so a type caught by an earlier
 * test never reaches the later ones. Families that have no archives, and types that match no
 * branch, leave the list empty. Lookups scan the list linearly and return a new Undefined
 * description, not null, when nothing matches. ArchiveDescription pairs an EArchiveType with its
 * localized name from Translation.
 */
using System.Collections.Generic;
using QUADETOR.Lib;
using QUADETOR.Lib.Resources;

namespace QUADETOR.Types
{
    public class ArchiveList
    {
        /// <summary>
        /// Entries keep the order in which the constructor adds them, and GetAll returns them in
        /// that same order.
        /// </summary>
        public List<ArchiveDescription> list = new List<ArchiveDescription>();

        /// <summary>
        /// Leaves the list empty, so every lookup then returns Undefined.
        /// </summary>
        public ArchiveList()
        {
        }

        public ArchiveList(CIdentification Id)
        {
            list.Clear();

            // These families have no archives, so the list stays empty.
            if (Id.isDeviceType(EDeviceType.DT1_KM_GPRS))
                return;

            if (Id.isDeviceType(EDeviceType.DT1_ES_MODULE))
                return;

            if (Id.isDeviceType(EDeviceType.DT1_ZPA)) {
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                return;
            }

            if (Id.isDeviceType(EDeviceType.DT1_KWZ)) {
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                return;
            }

            if (Id.isDeviceType(EDeviceType.DT1_SMC)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                // Within the SMC family, the DT2_SMC_11_C subtype gets no PQOscilogram, which
                // leaves it with MainArchive followed by LOG.
                if (!Id.isDeviceType(EDeviceType.DT2_SMC_11_C)) {
                    list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                }
                list.Add(new ArchiveDescription(EArchiveType.LOG));
                return;
            }

            if (Id.isDeviceType(EDeviceType.DT1_NOVAR))
                return;

            if (Id.isDeviceType(EDeviceType.DT1_SMM_SML_SMN))
                return;

            if (Id.isDeviceType(EDeviceType.DT1_SMY_SMZ)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                list.Add(new ArchiveDescription(EArchiveType.SProfile));
                list.Add(new ArchiveDescription(EArchiveType.MProfile));
                // Only the DT1_SMZ member of this family also gets PQOscilogram, added after the
                // two profiles.
                if (Id.isDeviceType(EDeviceType.DT1_SMZ)) {
                    list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                }
                return;
            }

            // This branch, tested with two device types, lists eight archives in all.
            if (Id.isDeviceType(EDeviceType.DT1_SMP_SIMON_PQ,
                                EDeviceType.DT1_SMP_BRAVO)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                list.Add(new ArchiveDescription(EArchiveType.PQEventTrendArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQMainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQEvents));
                list.Add(new ArchiveDescription(EArchiveType.ElmerArchive));
                list.Add(new ArchiveDescription(EArchiveType.PmaxArchive));
                list.Add(new ArchiveDescription(EArchiveType.LOG));
                return;
            }

            // The same entries as the previous branch, with SProfile and MProfile added after
            // PQEventTrendArchive, for ten in all.
            if (Id.isDeviceType(EDeviceType.DT1_SMP_SMPQ)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                list.Add(new ArchiveDescription(EArchiveType.PQEventTrendArchive));
                list.Add(new ArchiveDescription(EArchiveType.SProfile));
                list.Add(new ArchiveDescription(EArchiveType.MProfile));
                list.Add(new ArchiveDescription(EArchiveType.PQMainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQEvents));
                list.Add(new ArchiveDescription(EArchiveType.ElmerArchive));
                list.Add(new ArchiveDescription(EArchiveType.PmaxArchive));
                list.Add(new ArchiveDescription(EArchiveType.LOG));
                return;
            }

            if (Id.isDeviceType(EDeviceType.DT1_SMP_SIMON_PLUS)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                list.Add(new ArchiveDescription(EArchiveType.PQEvents));
                list.Add(new ArchiveDescription(EArchiveType.LOG));
                return;
            }

            // Matches the DT1_SMP_SMPQ list except that PQMainArchive is left out, for nine
            // entries.
            if (Id.isDeviceType(EDeviceType.DT2_SMP_SMP_PLUS)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                list.Add(new ArchiveDescription(EArchiveType.PQEventTrendArchive));
                list.Add(new ArchiveDescription(EArchiveType.SProfile));
                list.Add(new ArchiveDescription(EArchiveType.MProfile));
                list.Add(new ArchiveDescription(EArchiveType.PQEvents));
                list.Add(new ArchiveDescription(EArchiveType.ElmerArchive));
                list.Add(new ArchiveDescription(EArchiveType.PmaxArchive));
                list.Add(new ArchiveDescription(EArchiveType.LOG));
                return;
            }

            if (Id.isDeviceType(EDeviceType.DT1_SMP_SMP,
                                EDeviceType.DT1_SMP_SMV)) {
                list.Add(new ArchiveDescription(EArchiveType.MainArchive));
                list.Add(new ArchiveDescription(EArchiveType.PQOscilogram));
                list.Add(new ArchiveDescription(EArchiveType.PQEventTrendArchive));
                // The DT5_SMP_MINUS subtype skips both profiles, leaving MainArchive,
                // PQOscilogram, PQEventTrendArchive and LOG.
                if (!Id.isDeviceType(EDeviceType.DT5_SMP_MINUS)) {
                    list.Add(new ArchiveDescription(EArchiveType.SProfile));
                    list.Add(new ArchiveDescription(EArchiveType.MProfile));
                }
                list.Add(new ArchiveDescription(EArchiveType.LOG));
                return;
            }
        }

        /// <summary>
        /// Matches on the translated display name with case-sensitive equality, so Name must come
        /// from the same Translation text as ArchiveName. The first match wins.
        /// </summary>
        public ArchiveDescription GetByName(string Name)
        {
            foreach (ArchiveDescription archive in list) {
                if (archive.ArchiveName == Name)
                    return archive;
            }
            // The result is a new Undefined description rather than null, so callers can test
            // ArchiveType instead of testing for null.
            return new ArchiveDescription(EArchiveType.Undefined);
        }

        public ArchiveDescription GetByNumber(int Number)
        {
            foreach (ArchiveDescription archive in list) {
                // Both sides are cast to byte, so only the low eight bits of Number count: 257
                // becomes 1 and matches the type whose value is 1.
                if ((byte)archive.ArchiveType == (byte)Number)
                    return archive;
            }
            return new ArchiveDescription(EArchiveType.Undefined);
        }

        /// <summary>
        /// Returns the enum values as ints in list order, and is empty when the device has no
        /// archives.
        /// </summary>
        public List<int> GetAll()
        {
            List<int> ints = new List<int>();
            for (int i = 0; i < list.Count; i++) {
                ints.Add((int)(list[i].ArchiveType));
            }

            return ints;
        }
    }

    public class ArchiveDescription
    {
        public string ArchiveName;
        public EArchiveType ArchiveType;

        public ArchiveDescription()
        {
        }

        /// <summary>
        /// The name is looked up once here, so ArchiveName keeps the Translation text read at
        /// construction.
        /// </summary>
        public ArchiveDescription(EArchiveType ArchiveType)
        {
            this.ArchiveType = ArchiveType;
            this.ArchiveName = GetArchiveName(ArchiveType);
        }

        /// <summary>
        /// Maps each EArchiveType in the switch to its Translation text. Any value not listed there
        /// returns an empty string.
        /// </summary>
        public static string GetArchiveName(EArchiveType ArchiveType)
        {
            string sArchiveName = "";
            switch (ArchiveType) {
                case EArchiveType.MainArchive:
                    sArchiveName = Translation.MainArchive;
                    break;
                case EArchiveType.SProfile:
                    sArchiveName = Translation.SProfile;
                    break;
                case EArchiveType.MProfile:
                    sArchiveName = Translation.MProfile;
                    break;
                case EArchiveType.LOG:
                    sArchiveName = Translation.LOG;
                    break;
                case EArchiveType.PQMainArchive:
                    sArchiveName = Translation.PQMainArchive;
                    break;
                case EArchiveType.PQEvents:
                    sArchiveName = Translation.PQEvents;
                    break;
                case EArchiveType.ElmerArchive:
                    sArchiveName = Translation.ElmerArchive;
                    break;
                case EArchiveType.PmaxArchive:
                    sArchiveName = Translation.PmaxArchive;
                    break;
                case EArchiveType.PQOscilogram:
                    sArchiveName = Translation.PQOscilogram;
                    break;
                case EArchiveType.PQEventTrendArchive:
                    sArchiveName = Translation.PQEventTrendArchive;
                    break;
                case EArchiveType.Undefined:
                    sArchiveName = Translation.Undefined;
                    break;
            }
            return sArchiveName;
        }
    }
}
