/*
 * Provides 425 static accessors, CachedText892 through CachedText1316, each returning one string
 * from the shared StringTable. Each accessor first reads the Cache slot at its own number and
 * returns that value when it is non-null. When the slot is null, it calls DecodeString with the
 * same number, a start position and a length. The start positions follow one another with no gaps:
 * each equals the previous accessor's start plus its length. The whole block therefore covers one
 * contiguous run from 18803 up to, but not including, 24617. The accessors share no state besides
 * Cache and DecodeString, so they can be called in any order.
 */
using System.Windows.Forms;

namespace App.Strings
{
    internal partial class StringTable
    {
        /// <summary>
        /// First accessor in this part of the table. The ?? operator reads Cache[892] first and
        /// only calls DecodeString when that slot is null. The three arguments are the slot number,
        /// the start position 18803 and the length 29. The run for 892 therefore ends where the
        /// next accessor's run begins: 18803 + 29 = 18832. The first argument must match the Cache
        /// index on the left. If they differed, the null check would look at one slot while the
        /// fallback decoded another.
        /// </summary>
        public static string CachedText892() => Cache[892] ?? DecodeString(892, 18803, 29);

        /// <summary>
        /// Starts at 18832, the end of the previous run, and takes 2. The next start is then 18834.
        /// Each start here is found by adding the previous length to the previous start. Changing
        /// one length without shifting every later start would make neighbouring runs overlap or
        /// leave gaps.
        /// </summary>
        public static string CachedText893() => Cache[893] ?? DecodeString(893, 18832, 2);

        public static string CachedText894() => Cache[894] ?? DecodeString(894, 18834, 5);

        /// <summary>
        /// Chain check for this stretch: 18834 + 5 = 18839 for 895, then 18839 + 6 = 18845 for 896,
        /// then 18845 + 12 = 18857 for 897. Every step is the prior start plus the prior length.
        /// </summary>
        public static string CachedText895() => Cache[895] ?? DecodeString(895, 18839, 6);

        public static string CachedText896() => Cache[896] ?? DecodeString(896, 18845, 12);

        public static string CachedText897() => Cache[897] ?? DecodeString(897, 18857, 13);

        public static string CachedText898() => Cache[898] ?? DecodeString(898, 18870, 7);

        public static string CachedText899() => Cache[899] ?? DecodeString(899, 18877, 10);

        public static string CachedText900() => Cache[900] ?? DecodeString(900, 18887, 7);

        public static string CachedText901() => Cache[901] ?? DecodeString(901, 18894, 9);

        public static string CachedText902() => Cache[902] ?? DecodeString(902, 18903, 4);

        public static string CachedText903() => Cache[903] ?? DecodeString(903, 18907, 12);

        public static string CachedText904() => Cache[904] ?? DecodeString(904, 18919, 16);

        public static string CachedText905() => Cache[905] ?? DecodeString(905, 18935, 4);

        public static string CachedText906() => Cache[906] ?? DecodeString(906, 18939, 6);

        public static string CachedText907() => Cache[907] ?? DecodeString(907, 18945, 7);

        public static string CachedText908() => Cache[908] ?? DecodeString(908, 18952, 3);

        public static string CachedText909() => Cache[909] ?? DecodeString(909, 18955, 2);

        public static string CachedText910() => Cache[910] ?? DecodeString(910, 18957, 4);

        /// <summary>
        /// A run of length 1 still advances the chain by one: 18961 + 1 = 18962, the start used by
        /// 912. Short runs follow the same arithmetic as long ones.
        /// </summary>
        public static string CachedText911() => Cache[911] ?? DecodeString(911, 18961, 1);

        public static string CachedText912() => Cache[912] ?? DecodeString(912, 18962, 2);

        public static string CachedText913() => Cache[913] ?? DecodeString(913, 18964, 4);

        public static string CachedText914() => Cache[914] ?? DecodeString(914, 18968, 5);

        /// <summary>
        /// One of the longer runs in the block. It starts at 18973 and takes 114, so 916 begins at
        /// 18973 + 114 = 19087. Because only the start and length are passed, a long run needs no
        /// special handling in the accessor.
        /// </summary>
        public static string CachedText915() => Cache[915] ?? DecodeString(915, 18973, 114);

        public static string CachedText916() => Cache[916] ?? DecodeString(916, 19087, 6);

        public static string CachedText917() => Cache[917] ?? DecodeString(917, 19093, 8);

        public static string CachedText918() => Cache[918] ?? DecodeString(918, 19101, 11);

        public static string CachedText919() => Cache[919] ?? DecodeString(919, 19112, 6);

        public static string CachedText920() => Cache[920] ?? DecodeString(920, 19118, 21);

        public static string CachedText921() => Cache[921] ?? DecodeString(921, 19139, 6);

        public static string CachedText922() => Cache[922] ?? DecodeString(922, 19145, 9);

        public static string CachedText923() => Cache[923] ?? DecodeString(923, 19154, 8);

        /// <summary>
        /// The Cache lookup happens on every call, before any decoding. The Cache indexer must
        /// therefore accept every number used in this block, from 892 through 1316. An index it
        /// cannot serve fails before DecodeString is ever reached.
        /// </summary>
        public static string CachedText924() => Cache[924] ?? DecodeString(924, 19162, 7);

        public static string CachedText925() => Cache[925] ?? DecodeString(925, 19169, 25);

        public static string CachedText926() => Cache[926] ?? DecodeString(926, 19194, 21);

        public static string CachedText927() => Cache[927] ?? DecodeString(927, 19215, 30);

        public static string CachedText928() => Cache[928] ?? DecodeString(928, 19245, 22);

        public static string CachedText929() => Cache[929] ?? DecodeString(929, 19267, 18);

        public static string CachedText930() => Cache[930] ?? DecodeString(930, 19285, 9);

        public static string CachedText931() => Cache[931] ?? DecodeString(931, 19294, 9);

        public static string CachedText932() => Cache[932] ?? DecodeString(932, 19303, 26);

        public static string CachedText933() => Cache[933] ?? DecodeString(933, 19329, 6);

        public static string CachedText934() => Cache[934] ?? DecodeString(934, 19335, 20);

        public static string CachedText935() => Cache[935] ?? DecodeString(935, 19355, 20);

        public static string CachedText936() => Cache[936] ?? DecodeString(936, 19375, 3);

        public static string CachedText937() => Cache[937] ?? DecodeString(937, 19378, 19);

        public static string CachedText938() => Cache[938] ?? DecodeString(938, 19397, 10);

        public static string CachedText939() => Cache[939] ?? DecodeString(939, 19407, 15);

        public static string CachedText940() => Cache[940] ?? DecodeString(940, 19422, 14);

        public static string CachedText941() => Cache[941] ?? DecodeString(941, 19436, 24);

        public static string CachedText942() => Cache[942] ?? DecodeString(942, 19460, 21);

        public static string CachedText943() => Cache[943] ?? DecodeString(943, 19481, 16);

        public static string CachedText944() => Cache[944] ?? DecodeString(944, 19497, 8);

        public static string CachedText945() => Cache[945] ?? DecodeString(945, 19505, 6);

        public static string CachedText946() => Cache[946] ?? DecodeString(946, 19511, 4);

        public static string CachedText947() => Cache[947] ?? DecodeString(947, 19515, 6);

        public static string CachedText948() => Cache[948] ?? DecodeString(948, 19521, 16);

        public static string CachedText949() => Cache[949] ?? DecodeString(949, 19537, 32);

        /// <summary>
        /// Another single-position run. CachedText950 starts at 19569, and CachedText951 picks up
        /// at 19570.
        /// </summary>
        public static string CachedText950() => Cache[950] ?? DecodeString(950, 19569, 1);

        public static string CachedText951() => Cache[951] ?? DecodeString(951, 19570, 5);

        public static string CachedText952() => Cache[952] ?? DecodeString(952, 19575, 8);

        /// <summary>
        /// Two more length-1 runs sit close together here. 953 covers 19583 and 956 covers 19593,
        /// and each is followed directly by the next start: 19584 and 19594.
        /// </summary>
        public static string CachedText953() => Cache[953] ?? DecodeString(953, 19583, 1);

        public static string CachedText954() => Cache[954] ?? DecodeString(954, 19584, 3);

        public static string CachedText955() => Cache[955] ?? DecodeString(955, 19587, 6);

        public static string CachedText956() => Cache[956] ?? DecodeString(956, 19593, 1);

        public static string CachedText957() => Cache[957] ?? DecodeString(957, 19594, 37);

        public static string CachedText958() => Cache[958] ?? DecodeString(958, 19631, 30);

        /// <summary>
        /// A long run of 94 starting at 19661. The following accessor, 960, starts at 19661 + 94 =
        /// 19755, which matches its second argument.
        /// </summary>
        public static string CachedText959() => Cache[959] ?? DecodeString(959, 19661, 94);

        public static string CachedText960() => Cache[960] ?? DecodeString(960, 19755, 16);

        public static string CachedText961() => Cache[961] ?? DecodeString(961, 19771, 49);

        public static string CachedText962() => Cache[962] ?? DecodeString(962, 19820, 40);

        public static string CachedText963() => Cache[963] ?? DecodeString(963, 19860, 26);

        public static string CachedText964() => Cache[964] ?? DecodeString(964, 19886, 40);

        public static string CachedText965() => Cache[965] ?? DecodeString(965, 19926, 26);

        public static string CachedText966() => Cache[966] ?? DecodeString(966, 19952, 6);

        public static string CachedText967() => Cache[967] ?? DecodeString(967, 19958, 30);

        public static string CachedText968() => Cache[968] ?? DecodeString(968, 19988, 26);

        public static string CachedText969() => Cache[969] ?? DecodeString(969, 20014, 49);

        /// <summary>
        /// Starts at 20063 with length 81. The next start is 20063 + 81 = 20144, the value passed
        /// by CachedText971.
        /// </summary>
        public static string CachedText970() => Cache[970] ?? DecodeString(970, 20063, 81);

        public static string CachedText971() => Cache[971] ?? DecodeString(971, 20144, 15);

        public static string CachedText972() => Cache[972] ?? DecodeString(972, 20159, 5);

        public static string CachedText973() => Cache[973] ?? DecodeString(973, 20164, 5);

        /// <summary>
        /// Six accessors in a row, 974 through 979, each take length 6. Their starts step evenly:
        /// 20169, 20175, 20181, 20187, 20193 and 20199. The first run after the group, 980, starts
        /// at 20199 + 6 = 20205.
        /// </summary>
        public static string CachedText974() => Cache[974] ?? DecodeString(974, 20169, 6);

        public static string CachedText975() => Cache[975] ?? DecodeString(975, 20175, 6);

        public static string CachedText976() => Cache[976] ?? DecodeString(976, 20181, 6);

        public static string CachedText977() => Cache[977] ?? DecodeString(977, 20187, 6);

        public static string CachedText978() => Cache[978] ?? DecodeString(978, 20193, 6);

        public static string CachedText979() => Cache[979] ?? DecodeString(979, 20199, 6);

        public static string CachedText980() => Cache[980] ?? DecodeString(980, 20205, 9);

        public static string CachedText981() => Cache[981] ?? DecodeString(981, 20214, 10);

        public static string CachedText982() => Cache[982] ?? DecodeString(982, 20224, 13);

        public static string CachedText983() => Cache[983] ?? DecodeString(983, 20237, 5);

        public static string CachedText984() => Cache[984] ?? DecodeString(984, 20242, 7);

        public static string CachedText985() => Cache[985] ?? DecodeString(985, 20249, 5);

        public static string CachedText986() => Cache[986] ?? DecodeString(986, 20254, 6);

        public static string CachedText987() => Cache[987] ?? DecodeString(987, 20260, 3);

        public static string CachedText988() => Cache[988] ?? DecodeString(988, 20263, 5);

        public static string CachedText989() => Cache[989] ?? DecodeString(989, 20268, 6);

        public static string CachedText990() => Cache[990] ?? DecodeString(990, 20274, 4);

        public static string CachedText991() => Cache[991] ?? DecodeString(991, 20278, 1);

        public static string CachedText992() => Cache[992] ?? DecodeString(992, 20279, 7);

        public static string CachedText993() => Cache[993] ?? DecodeString(993, 20286, 6);

        public static string CachedText994() => Cache[994] ?? DecodeString(994, 20292, 4);

        /// <summary>
        /// Starts at 20296 with length 68. The chain then resumes at 20364 for 996.
        /// </summary>
        public static string CachedText995() => Cache[995] ?? DecodeString(995, 20296, 68);

        public static string CachedText996() => Cache[996] ?? DecodeString(996, 20364, 15);

        public static string CachedText997() => Cache[997] ?? DecodeString(997, 20379, 4);

        public static string CachedText998() => Cache[998] ?? DecodeString(998, 20383, 16);

        public static string CachedText999() => Cache[999] ?? DecodeString(999, 20399, 63);

        /// <summary>
        /// Two back-to-back single-position runs. 1000 uses 20462 and 1001 uses 20463, so 1002
        /// starts at 20464. Renumbering either of these would shift both neighbours.
        /// </summary>
        public static string CachedText1000() => Cache[1000] ?? DecodeString(1000, 20462, 1);

        public static string CachedText1001() => Cache[1001] ?? DecodeString(1001, 20463, 1);

        public static string CachedText1002() => Cache[1002] ?? DecodeString(1002, 20464, 8);

        public static string CachedText1003() => Cache[1003] ?? DecodeString(1003, 20472, 41);

        public static string CachedText1004() => Cache[1004] ?? DecodeString(1004, 20513, 1);

        public static string CachedText1005() => Cache[1005] ?? DecodeString(1005, 20514, 8);

        public static string CachedText1006() => Cache[1006] ?? DecodeString(1006, 20522, 5);

        public static string CachedText1007() => Cache[1007] ?? DecodeString(1007, 20527, 33);

        public static string CachedText1008() => Cache[1008] ?? DecodeString(1008, 20560, 36);

        public static string CachedText1009() => Cache[1009] ?? DecodeString(1009, 20596, 30);

        public static string CachedText1010() => Cache[1010] ?? DecodeString(1010, 20626, 8);

        public static string CachedText1011() => Cache[1011] ?? DecodeString(1011, 20634, 13);

        public static string CachedText1012() => Cache[1012] ?? DecodeString(1012, 20647, 17);

        public static string CachedText1013() => Cache[1013] ?? DecodeString(1013, 20664, 13);

        public static string CachedText1014() => Cache[1014] ?? DecodeString(1014, 20677, 31);

        public static string CachedText1015() => Cache[1015] ?? DecodeString(1015, 20708, 16);

        public static string CachedText1016() => Cache[1016] ?? DecodeString(1016, 20724, 11);

        public static string CachedText1017() => Cache[1017] ?? DecodeString(1017, 20735, 31);

        public static string CachedText1018() => Cache[1018] ?? DecodeString(1018, 20766, 41);

        public static string CachedText1019() => Cache[1019] ?? DecodeString(1019, 20807, 33);

        public static string CachedText1020() => Cache[1020] ?? DecodeString(1020, 20840, 31);

        public static string CachedText1021() => Cache[1021] ?? DecodeString(1021, 20871, 4);

        public static string CachedText1022() => Cache[1022] ?? DecodeString(1022, 20875, 9);

        public static string CachedText1023() => Cache[1023] ?? DecodeString(1023, 20884, 8);

        /// <summary>
        /// Two neighbouring runs of equal length 82. 1024 spans 20892 up to 20974, and 1025 spans
        /// 20974 up to 21056. Equal lengths do not mean shared positions, since each run starts
        /// where the last one ends.
        /// </summary>
        public static string CachedText1024() => Cache[1024] ?? DecodeString(1024, 20892, 82);

        public static string CachedText1025() => Cache[1025] ?? DecodeString(1025, 20974, 82);

        public static string CachedText1026() => Cache[1026] ?? DecodeString(1026, 21056, 8);

        public static string CachedText1027() => Cache[1027] ?? DecodeString(1027, 21064, 14);

        public static string CachedText1028() => Cache[1028] ?? DecodeString(1028, 21078, 13);

        public static string CachedText1029() => Cache[1029] ?? DecodeString(1029, 21091, 14);

        public static string CachedText1030() => Cache[1030] ?? DecodeString(1030, 21105, 8);

        public static string CachedText1031() => Cache[1031] ?? DecodeString(1031, 21113, 30);

        public static string CachedText1032() => Cache[1032] ?? DecodeString(1032, 21143, 7);

        public static string CachedText1033() => Cache[1033] ?? DecodeString(1033, 21150, 4);

        public static string CachedText1034() => Cache[1034] ?? DecodeString(1034, 21154, 6);

        public static string CachedText1035() => Cache[1035] ?? DecodeString(1035, 21160, 3);

        public static string CachedText1036() => Cache[1036] ?? DecodeString(1036, 21163, 17);

        public static string CachedText1037() => Cache[1037] ?? DecodeString(1037, 21180, 2);

        public static string CachedText1038() => Cache[1038] ?? DecodeString(1038, 21182, 7);

        public static string CachedText1039() => Cache[1039] ?? DecodeString(1039, 21189, 27);

        public static string CachedText1040() => Cache[1040] ?? DecodeString(1040, 21216, 14);

        public static string CachedText1041() => Cache[1041] ?? DecodeString(1041, 21230, 4);

        public static string CachedText1042() => Cache[1042] ?? DecodeString(1042, 21234, 4);

        public static string CachedText1043() => Cache[1043] ?? DecodeString(1043, 21238, 28);

        public static string CachedText1044() => Cache[1044] ?? DecodeString(1044, 21266, 2);

        public static string CachedText1045() => Cache[1045] ?? DecodeString(1045, 21268, 5);

        public static string CachedText1046() => Cache[1046] ?? DecodeString(1046, 21273, 18);

        public static string CachedText1047() => Cache[1047] ?? DecodeString(1047, 21291, 7);

        public static string CachedText1048() => Cache[1048] ?? DecodeString(1048, 21298, 24);

        public static string CachedText1049() => Cache[1049] ?? DecodeString(1049, 21322, 32);

        public static string CachedText1050() => Cache[1050] ?? DecodeString(1050, 21354, 11);

        public static string CachedText1051() => Cache[1051] ?? DecodeString(1051, 21365, 14);

        public static string CachedText1052() => Cache[1052] ?? DecodeString(1052, 21379, 6);

        public static string CachedText1053() => Cache[1053] ?? DecodeString(1053, 21385, 7);

        public static string CachedText1054() => Cache[1054] ?? DecodeString(1054, 21392, 17);

        public static string CachedText1055() => Cache[1055] ?? DecodeString(1055, 21409, 25);

        public static string CachedText1056() => Cache[1056] ?? DecodeString(1056, 21434, 6);

        public static string CachedText1057() => Cache[1057] ?? DecodeString(1057, 21440, 9);

        public static string CachedText1058() => Cache[1058] ?? DecodeString(1058, 21449, 5);

        public static string CachedText1059() => Cache[1059] ?? DecodeString(1059, 21454, 9);

        public static string CachedText1060() => Cache[1060] ?? DecodeString(1060, 21463, 5);

        public static string CachedText1061() => Cache[1061] ?? DecodeString(1061, 21468, 37);

        public static string CachedText1062() => Cache[1062] ?? DecodeString(1062, 21505, 6);

        public static string CachedText1063() => Cache[1063] ?? DecodeString(1063, 21511, 7);

        public static string CachedText1064() => Cache[1064] ?? DecodeString(1064, 21518, 7);

        public static string CachedText1065() => Cache[1065] ?? DecodeString(1065, 21525, 11);

        public static string CachedText1066() => Cache[1066] ?? DecodeString(1066, 21536, 10);

        public static string CachedText1067() => Cache[1067] ?? DecodeString(1067, 21546, 14);

        public static string CachedText1068() => Cache[1068] ?? DecodeString(1068, 21560, 9);

        public static string CachedText1069() => Cache[1069] ?? DecodeString(1069, 21569, 7);

        public static string CachedText1070() => Cache[1070] ?? DecodeString(1070, 21576, 9);

        public static string CachedText1071() => Cache[1071] ?? DecodeString(1071, 21585, 7);

        public static string CachedText1072() => Cache[1072] ?? DecodeString(1072, 21592, 25);

        public static string CachedText1073() => Cache[1073] ?? DecodeString(1073, 21617, 20);

        public static string CachedText1074() => Cache[1074] ?? DecodeString(1074, 21637, 9);

        public static string CachedText1075() => Cache[1075] ?? DecodeString(1075, 21646, 23);

        public static string CachedText1076() => Cache[1076] ?? DecodeString(1076, 21669, 20);

        public static string CachedText1077() => Cache[1077] ?? DecodeString(1077, 21689, 23);

        public static string CachedText1078() => Cache[1078] ?? DecodeString(1078, 21712, 13);

        public static string CachedText1079() => Cache[1079] ?? DecodeString(1079, 21725, 18);

        public static string CachedText1080() => Cache[1080] ?? DecodeString(1080, 21743, 12);

        public static string CachedText1081() => Cache[1081] ?? DecodeString(1081, 21755, 18);

        public static string CachedText1082() => Cache[1082] ?? DecodeString(1082, 21773, 12);

        public static string CachedText1083() => Cache[1083] ?? DecodeString(1083, 21785, 26);

        public static string CachedText1084() => Cache[1084] ?? DecodeString(1084, 21811, 31);

        public static string CachedText1085() => Cache[1085] ?? DecodeString(1085, 21842, 16);

        public static string CachedText1086() => Cache[1086] ?? DecodeString(1086, 21858, 27);

        public static string CachedText1087() => Cache[1087] ?? DecodeString(1087, 21885, 32);

        public static string CachedText1088() => Cache[1088] ?? DecodeString(1088, 21917, 14);

        public static string CachedText1089() => Cache[1089] ?? DecodeString(1089, 21931, 7);

        /// <summary>
        /// The longest run in the block, starting at 21938 with length 160. CachedText1091 then
        /// begins at 21938 + 160 = 22098.
        /// </summary>
        public static string CachedText1090() => Cache[1090] ?? DecodeString(1090, 21938, 160);

        public static string CachedText1091() => Cache[1091] ?? DecodeString(1091, 22098, 11);

        public static string CachedText1092() => Cache[1092] ?? DecodeString(1092, 22109, 27);

        public static string CachedText1093() => Cache[1093] ?? DecodeString(1093, 22136, 22);

        public static string CachedText1094() => Cache[1094] ?? DecodeString(1094, 22158, 27);

        public static string CachedText1095() => Cache[1095] ?? DecodeString(1095, 22185, 27);

        public static string CachedText1096() => Cache[1096] ?? DecodeString(1096, 22212, 10);

        public static string CachedText1097() => Cache[1097] ?? DecodeString(1097, 22222, 9);

        public static string CachedText1098() => Cache[1098] ?? DecodeString(1098, 22231, 8);

        public static string CachedText1099() => Cache[1099] ?? DecodeString(1099, 22239, 16);

        public static string CachedText1100() => Cache[1100] ?? DecodeString(1100, 22255, 27);

        public static string CachedText1101() => Cache[1101] ?? DecodeString(1101, 22282, 10);

        public static string CachedText1102() => Cache[1102] ?? DecodeString(1102, 22292, 15);

        public static string CachedText1103() => Cache[1103] ?? DecodeString(1103, 22307, 13);

        public static string CachedText1104() => Cache[1104] ?? DecodeString(1104, 22320, 20);

        public static string CachedText1105() => Cache[1105] ?? DecodeString(1105, 22340, 13);

        public static string CachedText1106() => Cache[1106] ?? DecodeString(1106, 22353, 10);

        public static string CachedText1107() => Cache[1107] ?? DecodeString(1107, 22363, 12);

        public static string CachedText1108() => Cache[1108] ?? DecodeString(1108, 22375, 13);

        public static string CachedText1109() => Cache[1109] ?? DecodeString(1109, 22388, 24);

        public static string CachedText1110() => Cache[1110] ?? DecodeString(1110, 22412, 14);

        public static string CachedText1111() => Cache[1111] ?? DecodeString(1111, 22426, 18);

        public static string CachedText1112() => Cache[1112] ?? DecodeString(1112, 22444, 13);

        public static string CachedText1113() => Cache[1113] ?? DecodeString(1113, 22457, 17);

        public static string CachedText1114() => Cache[1114] ?? DecodeString(1114, 22474, 27);

        public static string CachedText1115() => Cache[1115] ?? DecodeString(1115, 22501, 22);

        public static string CachedText1116() => Cache[1116] ?? DecodeString(1116, 22523, 12);

        public static string CachedText1117() => Cache[1117] ?? DecodeString(1117, 22535, 5);

        public static string CachedText1118() => Cache[1118] ?? DecodeString(1118, 22540, 12);

        public static string CachedText1119() => Cache[1119] ?? DecodeString(1119, 22552, 28);

        public static string CachedText1120() => Cache[1120] ?? DecodeString(1120, 22580, 23);

        public static string CachedText1121() => Cache[1121] ?? DecodeString(1121, 22603, 9);

        public static string CachedText1122() => Cache[1122] ?? DecodeString(1122, 22612, 8);

        public static string CachedText1123() => Cache[1123] ?? DecodeString(1123, 22620, 12);

        public static string CachedText1124() => Cache[1124] ?? DecodeString(1124, 22632, 22);

        public static string CachedText1125() => Cache[1125] ?? DecodeString(1125, 22654, 16);

        /// <summary>
        /// A length-3 run at 22670, followed by the length-1 run of 1128 at 22690 once 1127's 17
        /// positions (22673 up to 22690) are counted.
        /// </summary>
        public static string CachedText1126() => Cache[1126] ?? DecodeString(1126, 22670, 3);

        public static string CachedText1127() => Cache[1127] ?? DecodeString(1127, 22673, 17);

        public static string CachedText1128() => Cache[1128] ?? DecodeString(1128, 22690, 1);

        public static string CachedText1129() => Cache[1129] ?? DecodeString(1129, 22691, 12);

        public static string CachedText1130() => Cache[1130] ?? DecodeString(1130, 22703, 24);

        public static string CachedText1131() => Cache[1131] ?? DecodeString(1131, 22727, 17);

        public static string CachedText1132() => Cache[1132] ?? DecodeString(1132, 22744, 17);

        public static string CachedText1133() => Cache[1133] ?? DecodeString(1133, 22761, 16);

        public static string CachedText1134() => Cache[1134] ?? DecodeString(1134, 22777, 2);

        public static string CachedText1135() => Cache[1135] ?? DecodeString(1135, 22779, 20);

        public static string CachedText1136() => Cache[1136] ?? DecodeString(1136, 22799, 8);

        public static string CachedText1137() => Cache[1137] ?? DecodeString(1137, 22807, 4);

        public static string CachedText1138() => Cache[1138] ?? DecodeString(1138, 22811, 9);

        public static string CachedText1139() => Cache[1139] ?? DecodeString(1139, 22820, 9);

        public static string CachedText1140() => Cache[1140] ?? DecodeString(1140, 22829, 9);

        public static string CachedText1141() => Cache[1141] ?? DecodeString(1141, 22838, 5);

        public static string CachedText1142() => Cache[1142] ?? DecodeString(1142, 22843, 9);

        public static string CachedText1143() => Cache[1143] ?? DecodeString(1143, 22852, 9);

        public static string CachedText1144() => Cache[1144] ?? DecodeString(1144, 22861, 12);

        public static string CachedText1145() => Cache[1145] ?? DecodeString(1145, 22873, 14);

        public static string CachedText1146() => Cache[1146] ?? DecodeString(1146, 22887, 12);

        public static string CachedText1147() => Cache[1147] ?? DecodeString(1147, 22899, 9);

        public static string CachedText1148() => Cache[1148] ?? DecodeString(1148, 22908, 13);

        /// <summary>
        /// Five accessors, 1149 through 1153, each take length 9. Their starts are 22921, 22930,
        /// 22939, 22948 and 22957. The next run, 1154, starts at 22957 + 9 = 22966.
        /// </summary>
        public static string CachedText1149() => Cache[1149] ?? DecodeString(1149, 22921, 9);

        public static string CachedText1150() => Cache[1150] ?? DecodeString(1150, 22930, 9);

        public static string CachedText1151() => Cache[1151] ?? DecodeString(1151, 22939, 9);

        public static string CachedText1152() => Cache[1152] ?? DecodeString(1152, 22948, 9);

        public static string CachedText1153() => Cache[1153] ?? DecodeString(1153, 22957, 9);

        public static string CachedText1154() => Cache[1154] ?? DecodeString(1154, 22966, 26);

        public static string CachedText1155() => Cache[1155] ?? DecodeString(1155, 22992, 6);

        public static string CachedText1156() => Cache[1156] ?? DecodeString(1156, 22998, 5);

        public static string CachedText1157() => Cache[1157] ?? DecodeString(1157, 23003, 7);

        public static string CachedText1158() => Cache[1158] ?? DecodeString(1158, 23010, 4);

        public static string CachedText1159() => Cache[1159] ?? DecodeString(1159, 23014, 5);

        public static string CachedText1160() => Cache[1160] ?? DecodeString(1160, 23019, 9);

        /// <summary>
        /// Three consecutive runs of length 3, at 23028, 23031 and 23034. CachedText1164 then
        /// starts at 23037.
        /// </summary>
        public static string CachedText1161() => Cache[1161] ?? DecodeString(1161, 23028, 3);

        public static string CachedText1162() => Cache[1162] ?? DecodeString(1162, 23031, 3);

        public static string CachedText1163() => Cache[1163] ?? DecodeString(1163, 23034, 3);

        public static string CachedText1164() => Cache[1164] ?? DecodeString(1164, 23037, 5);

        public static string CachedText1165() => Cache[1165] ?? DecodeString(1165, 23042, 5);

        public static string CachedText1166() => Cache[1166] ?? DecodeString(1166, 23047, 6);

        public static string CachedText1167() => Cache[1167] ?? DecodeString(1167, 23053, 6);

        public static string CachedText1168() => Cache[1168] ?? DecodeString(1168, 23059, 5);

        public static string CachedText1169() => Cache[1169] ?? DecodeString(1169, 23064, 5);

        public static string CachedText1170() => Cache[1170] ?? DecodeString(1170, 23069, 5);

        public static string CachedText1171() => Cache[1171] ?? DecodeString(1171, 23074, 5);

        /// <summary>
        /// Six consecutive runs of length 3, 1172 through 1177. They start at 23079, 23082, 23085,
        /// 23088, 23091 and 23094. The next run, 1178, starts at 23094 + 3 = 23097.
        /// </summary>
        public static string CachedText1172() => Cache[1172] ?? DecodeString(1172, 23079, 3);

        public static string CachedText1173() => Cache[1173] ?? DecodeString(1173, 23082, 3);

        public static string CachedText1174() => Cache[1174] ?? DecodeString(1174, 23085, 3);

        public static string CachedText1175() => Cache[1175] ?? DecodeString(1175, 23088, 3);

        public static string CachedText1176() => Cache[1176] ?? DecodeString(1176, 23091, 3);

        public static string CachedText1177() => Cache[1177] ?? DecodeString(1177, 23094, 3);

        public static string CachedText1178() => Cache[1178] ?? DecodeString(1178, 23097, 26);

        public static string CachedText1179() => Cache[1179] ?? DecodeString(1179, 23123, 12);

        public static string CachedText1180() => Cache[1180] ?? DecodeString(1180, 23135, 8);

        /// <summary>
        /// Two single-position runs, at 23143 and 23144. CachedText1183 continues from 23145.
        /// </summary>
        public static string CachedText1181() => Cache[1181] ?? DecodeString(1181, 23143, 1);

        public static string CachedText1182() => Cache[1182] ?? DecodeString(1182, 23144, 1);

        public static string CachedText1183() => Cache[1183] ?? DecodeString(1183, 23145, 3);

        public static string CachedText1184() => Cache[1184] ?? DecodeString(1184, 23148, 7);

        public static string CachedText1185() => Cache[1185] ?? DecodeString(1185, 23155, 10);

        public static string CachedText1186() => Cache[1186] ?? DecodeString(1186, 23165, 5);

        public static string CachedText1187() => Cache[1187] ?? DecodeString(1187, 23170, 27);

        /// <summary>
        /// Four runs of length 6, 1188 through 1191, start at 23197, 23203, 23209 and 23215. 1192
        /// follows at 23221.
        /// </summary>
        public static string CachedText1188() => Cache[1188] ?? DecodeString(1188, 23197, 6);

        public static string CachedText1189() => Cache[1189] ?? DecodeString(1189, 23203, 6);

        public static string CachedText1190() => Cache[1190] ?? DecodeString(1190, 23209, 6);

        public static string CachedText1191() => Cache[1191] ?? DecodeString(1191, 23215, 6);

        public static string CachedText1192() => Cache[1192] ?? DecodeString(1192, 23221, 8);

        public static string CachedText1193() => Cache[1193] ?? DecodeString(1193, 23229, 4);

        public static string CachedText1194() => Cache[1194] ?? DecodeString(1194, 23233, 5);

        public static string CachedText1195() => Cache[1195] ?? DecodeString(1195, 23238, 27);

        public static string CachedText1196() => Cache[1196] ?? DecodeString(1196, 23265, 8);

        public static string CachedText1197() => Cache[1197] ?? DecodeString(1197, 23273, 16);

        public static string CachedText1198() => Cache[1198] ?? DecodeString(1198, 23289, 5);

        public static string CachedText1199() => Cache[1199] ?? DecodeString(1199, 23294, 6);

        public static string CachedText1200() => Cache[1200] ?? DecodeString(1200, 23300, 21);

        /// <summary>
        /// The longest even stretch in the block. Twenty-three accessors, 1201 through 1223, each
        /// take length 6, starting at 23321 and stepping by 6. The last of them, 1223, starts at
        /// 23321 + 22 × 6 = 23453. The run after the group, 1224, therefore starts at 23459. Each
        /// accessor still passes its own start explicitly rather than computing it.
        /// </summary>
        public static string CachedText1201() => Cache[1201] ?? DecodeString(1201, 23321, 6);

        public static string CachedText1202() => Cache[1202] ?? DecodeString(1202, 23327, 6);

        public static string CachedText1203() => Cache[1203] ?? DecodeString(1203, 23333, 6);

        public static string CachedText1204() => Cache[1204] ?? DecodeString(1204, 23339, 6);

        public static string CachedText1205() => Cache[1205] ?? DecodeString(1205, 23345, 6);

        public static string CachedText1206() => Cache[1206] ?? DecodeString(1206, 23351, 6);

        public static string CachedText1207() => Cache[1207] ?? DecodeString(1207, 23357, 6);

        public static string CachedText1208() => Cache[1208] ?? DecodeString(1208, 23363, 6);

        public static string CachedText1209() => Cache[1209] ?? DecodeString(1209, 23369, 6);

        public static string CachedText1210() => Cache[1210] ?? DecodeString(1210, 23375, 6);

        public static string CachedText1211() => Cache[1211] ?? DecodeString(1211, 23381, 6);

        public static string CachedText1212() => Cache[1212] ?? DecodeString(1212, 23387, 6);

        public static string CachedText1213() => Cache[1213] ?? DecodeString(1213, 23393, 6);

        public static string CachedText1214() => Cache[1214] ?? DecodeString(1214, 23399, 6);

        public static string CachedText1215() => Cache[1215] ?? DecodeString(1215, 23405, 6);

        public static string CachedText1216() => Cache[1216] ?? DecodeString(1216, 23411, 6);

        public static string CachedText1217() => Cache[1217] ?? DecodeString(1217, 23417, 6);

        public static string CachedText1218() => Cache[1218] ?? DecodeString(1218, 23423, 6);

        public static string CachedText1219() => Cache[1219] ?? DecodeString(1219, 23429, 6);

        public static string CachedText1220() => Cache[1220] ?? DecodeString(1220, 23435, 6);

        public static string CachedText1221() => Cache[1221] ?? DecodeString(1221, 23441, 6);

        public static string CachedText1222() => Cache[1222] ?? DecodeString(1222, 23447, 6);

        public static string CachedText1223() => Cache[1223] ?? DecodeString(1223, 23453, 6);

        /// <summary>
        /// A run of 39 starting at 23459, right after the length-6 group. 1225 starts at 23459 + 39
        /// = 23498.
        /// </summary>
        public static string CachedText1224() => Cache[1224] ?? DecodeString(1224, 23459, 39);

        public static string CachedText1225() => Cache[1225] ?? DecodeString(1225, 23498, 6);

        public static string CachedText1226() => Cache[1226] ?? DecodeString(1226, 23504, 36);

        public static string CachedText1227() => Cache[1227] ?? DecodeString(1227, 23540, 28);

        public static string CachedText1228() => Cache[1228] ?? DecodeString(1228, 23568, 29);

        public static string CachedText1229() => Cache[1229] ?? DecodeString(1229, 23597, 3);

        public static string CachedText1230() => Cache[1230] ?? DecodeString(1230, 23600, 32);

        public static string CachedText1231() => Cache[1231] ?? DecodeString(1231, 23632, 30);

        /// <summary>
        /// Three length-6 runs, 1232 through 1234, start at 23662, 23668 and 23674. 1235 continues
        /// at 23680.
        /// </summary>
        public static string CachedText1232() => Cache[1232] ?? DecodeString(1232, 23662, 6);

        public static string CachedText1233() => Cache[1233] ?? DecodeString(1233, 23668, 6);

        public static string CachedText1234() => Cache[1234] ?? DecodeString(1234, 23674, 6);

        public static string CachedText1235() => Cache[1235] ?? DecodeString(1235, 23680, 38);

        public static string CachedText1236() => Cache[1236] ?? DecodeString(1236, 23718, 16);

        /// <summary>
        /// A second long stretch of length-6 runs, 1237 through 1255. That is nineteen accessors
        /// starting at 23740 and stepping by 6. The last of them starts at 23740 + 18 × 6 = 23848 −
        /// 6 = 23842, so 1256 begins at 23848.
        /// </summary>
        public static string CachedText1237() => Cache[1237] ?? DecodeString(1237, 23734, 6);

        public static string CachedText1238() => Cache[1238] ?? DecodeString(1238, 23740, 6);

        public static string CachedText1239() => Cache[1239] ?? DecodeString(1239, 23746, 6);

        public static string CachedText1240() => Cache[1240] ?? DecodeString(1240, 23752, 6);

        public static string CachedText1241() => Cache[1241] ?? DecodeString(1241, 23758, 6);

        public static string CachedText1242() => Cache[1242] ?? DecodeString(1242, 23764, 6);

        public static string CachedText1243() => Cache[1243] ?? DecodeString(1243, 23770, 6);

        public static string CachedText1244() => Cache[1244] ?? DecodeString(1244, 23776, 6);

        public static string CachedText1245() => Cache[1245] ?? DecodeString(1245, 23782, 6);

        public static string CachedText1246() => Cache[1246] ?? DecodeString(1246, 23788, 6);

        public static string CachedText1247() => Cache[1247] ?? DecodeString(1247, 23794, 6);

        public static string CachedText1248() => Cache[1248] ?? DecodeString(1248, 23800, 6);

        public static string CachedText1249() => Cache[1249] ?? DecodeString(1249, 23806, 6);

        public static string CachedText1250() => Cache[1250] ?? DecodeString(1250, 23812, 6);

        public static string CachedText1251() => Cache[1251] ?? DecodeString(1251, 23818, 6);

        public static string CachedText1252() => Cache[1252] ?? DecodeString(1252, 23824, 6);

        public static string CachedText1253() => Cache[1253] ?? DecodeString(1253, 23830, 6);

        public static string CachedText1254() => Cache[1254] ?? DecodeString(1254, 23836, 6);

        public static string CachedText1255() => Cache[1255] ?? DecodeString(1255, 23842, 6);

        public static string CachedText1256() => Cache[1256] ?? DecodeString(1256, 23848, 29);

        public static string CachedText1257() => Cache[1257] ?? DecodeString(1257, 23877, 35);

        public static string CachedText1258() => Cache[1258] ?? DecodeString(1258, 23912, 6);

        public static string CachedText1259() => Cache[1259] ?? DecodeString(1259, 23918, 23);

        public static string CachedText1260() => Cache[1260] ?? DecodeString(1260, 23941, 29);

        /// <summary>
        /// Starts at 23970 with length 48. The chain continues at 24018 for CachedText1262.
        /// </summary>
        public static string CachedText1261() => Cache[1261] ?? DecodeString(1261, 23970, 48);

        public static string CachedText1262() => Cache[1262] ?? DecodeString(1262, 24018, 7);

        public static string CachedText1263() => Cache[1263] ?? DecodeString(1263, 24025, 7);

        public static string CachedText1264() => Cache[1264] ?? DecodeString(1264, 24032, 25);

        public static string CachedText1265() => Cache[1265] ?? DecodeString(1265, 24057, 9);

        public static string CachedText1266() => Cache[1266] ?? DecodeString(1266, 24066, 9);

        public static string CachedText1267() => Cache[1267] ?? DecodeString(1267, 24075, 2);

        public static string CachedText1268() => Cache[1268] ?? DecodeString(1268, 24077, 10);

        public static string CachedText1269() => Cache[1269] ?? DecodeString(1269, 24087, 6);

        public static string CachedText1270() => Cache[1270] ?? DecodeString(1270, 24093, 5);

        /// <summary>
        /// A single-position run at 24098. 1272 starts immediately after, at 24099.
        /// </summary>
        public static string CachedText1271() => Cache[1271] ?? DecodeString(1271, 24098, 1);

        public static string CachedText1272() => Cache[1272] ?? DecodeString(1272, 24099, 4);

        public static string CachedText1273() => Cache[1273] ?? DecodeString(1273, 24103, 28);

        public static string CachedText1274() => Cache[1274] ?? DecodeString(1274, 24131, 25);

        public static string CachedText1275() => Cache[1275] ?? DecodeString(1275, 24156, 21);

        public static string CachedText1276() => Cache[1276] ?? DecodeString(1276, 24177, 36);

        public static string CachedText1277() => Cache[1277] ?? DecodeString(1277, 24213, 25);

        public static string CachedText1278() => Cache[1278] ?? DecodeString(1278, 24238, 5);

        public static string CachedText1279() => Cache[1279] ?? DecodeString(1279, 24243, 8);

        public static string CachedText1280() => Cache[1280] ?? DecodeString(1280, 24251, 8);

        public static string CachedText1281() => Cache[1281] ?? DecodeString(1281, 24259, 3);

        public static string CachedText1282() => Cache[1282] ?? DecodeString(1282, 24262, 4);

        public static string CachedText1283() => Cache[1283] ?? DecodeString(1283, 24266, 4);

        public static string CachedText1284() => Cache[1284] ?? DecodeString(1284, 24270, 5);

        public static string CachedText1285() => Cache[1285] ?? DecodeString(1285, 24275, 4);

        public static string CachedText1286() => Cache[1286] ?? DecodeString(1286, 24279, 7);

        public static string CachedText1287() => Cache[1287] ?? DecodeString(1287, 24286, 4);

        /// <summary>
        /// A run of 48 at 24290. It is followed by 1289 at 24290 + 48 = 24338.
        /// </summary>
        public static string CachedText1288() => Cache[1288] ?? DecodeString(1288, 24290, 48);

        public static string CachedText1289() => Cache[1289] ?? DecodeString(1289, 24338, 7);

        public static string CachedText1290() => Cache[1290] ?? DecodeString(1290, 24345, 20);

        public static string CachedText1291() => Cache[1291] ?? DecodeString(1291, 24365, 7);

        public static string CachedText1292() => Cache[1292] ?? DecodeString(1292, 24372, 9);

        public static string CachedText1293() => Cache[1293] ?? DecodeString(1293, 24381, 3);

        public static string CachedText1294() => Cache[1294] ?? DecodeString(1294, 24384, 4);

        /// <summary>
        /// A length-2 run at 24388. 1296 then starts at 24390 with length 14, and 1297 at 24404.
        /// </summary>
        public static string CachedText1295() => Cache[1295] ?? DecodeString(1295, 24388, 2);

        public static string CachedText1296() => Cache[1296] ?? DecodeString(1296, 24390, 14);

        public static string CachedText1297() => Cache[1297] ?? DecodeString(1297, 24404, 15);

        public static string CachedText1298() => Cache[1298] ?? DecodeString(1298, 24419, 18);

        public static string CachedText1299() => Cache[1299] ?? DecodeString(1299, 24437, 16);

        public static string CachedText1300() => Cache[1300] ?? DecodeString(1300, 24453, 19);

        public static string CachedText1301() => Cache[1301] ?? DecodeString(1301, 24472, 6);

        public static string CachedText1302() => Cache[1302] ?? DecodeString(1302, 24478, 12);

        public static string CachedText1303() => Cache[1303] ?? DecodeString(1303, 24490, 12);

        public static string CachedText1304() => Cache[1304] ?? DecodeString(1304, 24502, 7);

        public static string CachedText1305() => Cache[1305] ?? DecodeString(1305, 24509, 8);

        public static string CachedText1306() => Cache[1306] ?? DecodeString(1306, 24517, 5);

        public static string CachedText1307() => Cache[1307] ?? DecodeString(1307, 24522, 7);

        public static string CachedText1308() => Cache[1308] ?? DecodeString(1308, 24529, 12);

        public static string CachedText1309() => Cache[1309] ?? DecodeString(1309, 24541, 15);

        public static string CachedText1310() => Cache[1310] ?? DecodeString(1310, 24556, 8);

        public static string CachedText1311() => Cache[1311] ?? DecodeString(1311, 24564, 7);

        public static string CachedText1312() => Cache[1312] ?? DecodeString(1312, 24571, 7);

        public static string CachedText1313() => Cache[1313] ?? DecodeString(1313, 24578, 10);

        public static string CachedText1314() => Cache[1314] ?? DecodeString(1314, 24588, 9);

        public static string CachedText1315() => Cache[1315] ?? DecodeString(1315, 24597, 12);

        /// <summary>
        /// Last accessor in the block. It starts at 24609 and takes 8, so the block's runs end at
        /// 24617 (exclusive). A new accessor after this one would take 24617 as its start. Its
        /// index argument and Cache index would both need to be 1317 to keep the slot numbering
        /// matched.
        /// </summary>
        public static string CachedText1316() => Cache[1316] ?? DecodeString(1316, 24609, 8);
    }
}
