namespace App.Strings
{
    internal partial class StringTable
    {
        public static string StringAt446() => Cache[446] ?? DecodeString(446, 12538, 0);

        public static string StringAt450() => Cache[450] ?? DecodeString(450, 12538, 0);

        public static string StringAt451() => Cache[451] ?? DecodeString(451, 12538, 0);

        public static string StringAt452() => Cache[452] ?? DecodeString(452, 12538, 0);

        public static string StringAt460() => Cache[460] ?? DecodeString(460, 12538, 0);

        public static string StringAt461() => Cache[461] ?? DecodeString(461, 12538, 0);

        public static string StringAt462() => Cache[462] ?? DecodeString(462, 12538, 0);

        public static string StringAt463() => Cache[463] ?? DecodeString(463, 12538, 0);

        public static string StringAt464() => Cache[464] ?? DecodeString(464, 12538, 0);

        public static string StringAt465() => Cache[465] ?? DecodeString(465, 12538, 0);

        public static string StringAt466() => Cache[466] ?? DecodeString(466, 12538, 0);

        public static string StringAt467() => Cache[467] ?? DecodeString(467, 12538, 0);

        public static string StringAt468() => Cache[468] ?? DecodeString(468, 12538, 0);

        public static string StringAt469() => Cache[469] ?? DecodeString(469, 12538, 0);

        public static string StringAt470() => Cache[470] ?? DecodeString(470, 12538, 0);

        public static string StringAt471() => Cache[471] ?? DecodeString(471, 12538, 0);

        public static string StringAt472() => Cache[472] ?? DecodeString(472, 12538, 0);

        public static string StringAt473() => Cache[473] ?? DecodeString(473, 12538, 0);

        public static string StringAt474() => Cache[474] ?? DecodeString(474, 12538, 0);

        public static string StringAt554() => Cache[554] ?? DecodeString(554, 12538, 0);

        public static string StringAt556() => Cache[556] ?? DecodeString(556, 12538, 0);

        public static string StringAt584() => Cache[584] ?? DecodeString(584, 12538, 0);

        public static string StringAt589() => Cache[589] ?? DecodeString(589, 12538, 0);

        public static string StringAt590() => Cache[590] ?? DecodeString(590, 12538, 0);

        public static string StringAt591() => Cache[591] ?? DecodeString(591, 12538, 0);

        public static string StringAt592() => Cache[592] ?? DecodeString(592, 12538, 0);

        public static string StringAt595() => Cache[595] ?? DecodeString(595, 12538, 0);

        public static string StringAt601() => Cache[601] ?? DecodeString(601, 12538, 0);

        public static string StringAt602() => Cache[602] ?? DecodeString(602, 12538, 0);

        public static string StringAt603() => Cache[603] ?? DecodeString(603, 12538, 0);

        public static string StringAt604() => Cache[604] ?? DecodeString(604, 12538, 0);

        public static string StringAt605() => Cache[605] ?? DecodeString(605, 12538, 0);

        public static string StringAt606() => Cache[606] ?? DecodeString(606, 12538, 0);

        public static string StringAt607() => Cache[607] ?? DecodeString(607, 12538, 0);

        public static string StringAt609() => Cache[609] ?? DecodeString(609, 12538, 0);

        public static string StringAt627() => Cache[627] ?? DecodeString(627, 12538, 0);

        public static string StringAt633() => Cache[633] ?? DecodeString(633, 12538, 0);

        public static string StringAt637() => Cache[637] ?? DecodeString(637, 12538, 0);

        public static string StringAt639() => Cache[639] ?? DecodeString(639, 12538, 0);

        public static string StringAt647() => Cache[647] ?? DecodeString(647, 12538, 0);

        public static string StringAt694() => Cache[694] ?? DecodeString(694, 12538, 0);

        public static string StringAt742() => Cache[742] ?? DecodeString(742, 12538, 0);

        public static string StringAt810() => Cache[810] ?? DecodeString(810, 12538, 0);

        public static string StringAt811() => Cache[811] ?? DecodeString(811, 12538, 0);

        public static string StringAt812() => Cache[812] ?? DecodeString(812, 12538, 0);

        public static string StringAt813() => Cache[813] ?? DecodeString(813, 12538, 0);

        public static string StringAt814() => Cache[814] ?? DecodeString(814, 12538, 0);

        public static string StringAt852() => Cache[852] ?? DecodeString(852, 12538, 0);

        public static string StringAt853() => Cache[853] ?? DecodeString(853, 12538, 0);

        public static string StringAt854() => Cache[854] ?? DecodeString(854, 12538, 0);

        public static string StringAt855() => Cache[855] ?? DecodeString(855, 12538, 0);

        public static string StringAt856() => Cache[856] ?? DecodeString(856, 12538, 0);

        public static string StringAt857() => Cache[857] ?? DecodeString(857, 12538, 0);

        public static string StringAt858() => Cache[858] ?? DecodeString(858, 12538, 0);

        public static string StringAt859() => Cache[859] ?? DecodeString(859, 12538, 0);

        public static string StringAt860() => Cache[860] ?? DecodeString(860, 12538, 0);

        public static string StringAt861() => Cache[861] ?? DecodeString(861, 12538, 0);

        public static string StringAt862() => Cache[862] ?? DecodeString(862, 12538, 0);

        public static string StringAt864() => Cache[864] ?? DecodeString(864, 12538, 0);

        public static string StringAt869() => Cache[869] ?? DecodeString(869, 12538, 0);

        public static string StringAt870() => Cache[870] ?? DecodeString(870, 12538, 0);

        public static string StringAt871() => Cache[871] ?? DecodeString(871, 12538, 0);

        public static string StringAt872() => Cache[872] ?? DecodeString(872, 12538, 0);

        public static string StringAt873() => Cache[873] ?? DecodeString(873, 12538, 0);

        public static string StringAt874() => Cache[874] ?? DecodeString(874, 12538, 0);

        public static string StringAt875() => Cache[875] ?? DecodeString(875, 12538, 0);

        public static string StringAt876() => Cache[876] ?? DecodeString(876, 12538, 0);

        public static string StringAt877() => Cache[877] ?? DecodeString(877, 12538, 0);

        public static string StringAt878() => Cache[878] ?? DecodeString(878, 12538, 0);

        public static string StringAt879() => Cache[879] ?? DecodeString(879, 12538, 0);

        public static string StringAt880() => Cache[880] ?? DecodeString(880, 12538, 0);

        public static string StringAt881() => Cache[881] ?? DecodeString(881, 12538, 0);

        public static string StringAt882() => Cache[882] ?? DecodeString(882, 12538, 0);

        public static string StringAt883() => Cache[883] ?? DecodeString(883, 12538, 0);

        public static string StringAt884() => Cache[884] ?? DecodeString(884, 12538, 0);

        public static string StringAt885() => Cache[885] ?? DecodeString(885, 12538, 0);

        public static string StringAt886() => Cache[886] ?? DecodeString(886, 12538, 0);

        public static string CachedText1317() => Cache[1317] ?? DecodeString(1317, 24617, 0);

        public static string CachedText1318() => Cache[1318] ?? DecodeString(1318, 24617, 0);

        public static string CachedText1319() => Cache[1319] ?? DecodeString(1319, 24617, 0);

        public static string CachedText1320() => Cache[1320] ?? DecodeString(1320, 24617, 0);

        public static string CachedText1321() => Cache[1321] ?? DecodeString(1321, 24617, 0);

        public static string CachedText1322() => Cache[1322] ?? DecodeString(1322, 24617, 0);

        public static string CachedText1323() => Cache[1323] ?? DecodeString(1323, 24617, 0);

        public static string CachedText1324() => Cache[1324] ?? DecodeString(1324, 24617, 0);

        public static string CachedText1325() => Cache[1325] ?? DecodeString(1325, 24617, 0);

        public static string CachedText1326() => Cache[1326] ?? DecodeString(1326, 24617, 0);

        public static string CachedText1327() => Cache[1327] ?? DecodeString(1327, 24617, 0);

        public static string CachedText1328() => Cache[1328] ?? DecodeString(1328, 24617, 0);

        public static string CachedText1329() => Cache[1329] ?? DecodeString(1329, 24617, 0);

        public static string CachedText1330() => Cache[1330] ?? DecodeString(1330, 24617, 0);

        public static string CachedText1331() => Cache[1331] ?? DecodeString(1331, 24617, 0);

        public static string CachedText1332() => Cache[1332] ?? DecodeString(1332, 24617, 0);

        public static string CachedText1333() => Cache[1333] ?? DecodeString(1333, 24617, 0);

        public static string CachedText1334() => Cache[1334] ?? DecodeString(1334, 24617, 0);

        public static string CachedText1335() => Cache[1335] ?? DecodeString(1335, 24617, 0);

        public static string CachedText1336() => Cache[1336] ?? DecodeString(1336, 24617, 0);

        public static string CachedText1337() => Cache[1337] ?? DecodeString(1337, 24617, 0);

        public static string CachedText1362() => Cache[1362] ?? DecodeString(1362, 24617, 0);

        public static string dxx() => Cache[1363] ?? DecodeString(1363, 24617, 0);

        public static string dxy() => Cache[1364] ?? DecodeString(1364, 24617, 0);

        public static string dyb() => Cache[1365] ?? DecodeString(1365, 24617, 0);

        public static string dyc() => Cache[1366] ?? DecodeString(1366, 24617, 0);

        public static string dyd() => Cache[1367] ?? DecodeString(1367, 24617, 0);

        public static string dye() => Cache[1368] ?? DecodeString(1368, 24617, 0);

        public static string dyf() => Cache[1369] ?? DecodeString(1369, 24617, 0);

        public static string dyg() => Cache[1370] ?? DecodeString(1370, 24617, 0);

        public static string dyh() => Cache[1371] ?? DecodeString(1371, 24617, 0);

        public static string dyi() => Cache[1372] ?? DecodeString(1372, 24617, 0);

        public static string dyj() => Cache[1373] ?? DecodeString(1373, 24617, 0);

        public static string dyk() => Cache[1374] ?? DecodeString(1374, 24617, 0);

        public static string dyl() => Cache[1375] ?? DecodeString(1375, 24617, 0);

        public static string dym() => Cache[1376] ?? DecodeString(1376, 24617, 0);

        public static string dyn() => Cache[1377] ?? DecodeString(1377, 24617, 0);

        public static string dyo() => Cache[1378] ?? DecodeString(1378, 24617, 0);

        public static string dyp() => Cache[1379] ?? DecodeString(1379, 24617, 0);

        public static string dyq() => Cache[1380] ?? DecodeString(1380, 24617, 0);

        public static string dyr() => Cache[1381] ?? DecodeString(1381, 24617, 0);

        public static string dys() => Cache[1382] ?? DecodeString(1382, 24617, 0);

        public static string dyt() => Cache[1383] ?? DecodeString(1383, 24617, 0);

        public static string dyu() => Cache[1384] ?? DecodeString(1384, 24617, 0);

        public static string dyy() => Cache[1385] ?? DecodeString(1385, 24617, 0);

        public static string dyz() => Cache[1386] ?? DecodeString(1386, 24617, 0);

        public static string dza() => Cache[1387] ?? DecodeString(1387, 24617, 0);

        public static string dzb() => Cache[1388] ?? DecodeString(1388, 24617, 0);

        public static string dzc() => Cache[1389] ?? DecodeString(1389, 24617, 0);

        public static string dzd() => Cache[1390] ?? DecodeString(1390, 24617, 0);

        public static string dze() => Cache[1391] ?? DecodeString(1391, 24617, 0);

        public static string dzf() => Cache[1392] ?? DecodeString(1392, 24617, 0);

        public static string dzg() => Cache[1393] ?? DecodeString(1393, 24617, 0);

        public static string dzh() => Cache[1394] ?? DecodeString(1394, 24617, 0);

        public static string dzi() => Cache[1395] ?? DecodeString(1395, 24617, 0);

        public static string dzj() => Cache[1396] ?? DecodeString(1396, 24617, 0);

        public static string dzk() => Cache[1397] ?? DecodeString(1397, 24617, 0);

        public static string dzl() => Cache[1398] ?? DecodeString(1398, 24617, 0);

        public static string dzm() => Cache[1399] ?? DecodeString(1399, 24617, 0);

        public static string dzn() => Cache[1400] ?? DecodeString(1400, 24617, 0);

        public static string dzo() => Cache[1401] ?? DecodeString(1401, 24617, 0);

        public static string dzp() => Cache[1402] ?? DecodeString(1402, 24617, 0);

        public static string dzq() => Cache[1403] ?? DecodeString(1403, 24617, 0);

        public static string dzr() => Cache[1404] ?? DecodeString(1404, 24617, 0);

        public static string dzs() => Cache[1405] ?? DecodeString(1405, 24617, 0);

        public static string dzt() => Cache[1406] ?? DecodeString(1406, 24617, 0);

        public static string dzu() => Cache[1407] ?? DecodeString(1407, 24617, 0);

        public static string dzv() => Cache[1408] ?? DecodeString(1408, 24617, 0);

        public static string dzw() => Cache[1409] ?? DecodeString(1409, 24617, 0);

        public static string dzx() => Cache[1410] ?? DecodeString(1410, 24617, 0);

        public static string dzy() => Cache[1411] ?? DecodeString(1411, 24617, 0);

        public static string dzz() => Cache[1412] ?? DecodeString(1412, 24617, 0);

        public static string eaa() => Cache[1413] ?? DecodeString(1413, 24617, 0);

        public static string eab() => Cache[1414] ?? DecodeString(1414, 24617, 0);

        public static string eac() => Cache[1415] ?? DecodeString(1415, 24617, 0);

        public static string ead() => Cache[1416] ?? DecodeString(1416, 24617, 0);

        public static string eae() => Cache[1417] ?? DecodeString(1417, 24617, 0);

        public static string eaf() => Cache[1418] ?? DecodeString(1418, 24617, 0);

        public static string eag() => Cache[1419] ?? DecodeString(1419, 24617, 0);

        public static string eah() => Cache[1420] ?? DecodeString(1420, 24617, 0);

        public static string eai() => Cache[1421] ?? DecodeString(1421, 24617, 0);

        public static string eaj() => Cache[1422] ?? DecodeString(1422, 24617, 0);

        public static string eak() => Cache[1423] ?? DecodeString(1423, 24617, 0);

        public static string eal() => Cache[1424] ?? DecodeString(1424, 24617, 0);

        public static string eam() => Cache[1425] ?? DecodeString(1425, 24617, 0);

        public static string ean() => Cache[1426] ?? DecodeString(1426, 24617, 0);

        public static string eao() => Cache[1427] ?? DecodeString(1427, 24617, 0);

        public static string eap() => Cache[1428] ?? DecodeString(1428, 24617, 0);

        public static string eaq() => Cache[1429] ?? DecodeString(1429, 24617, 0);

        public static string ear() => Cache[1430] ?? DecodeString(1430, 24617, 0);

        public static string eas() => Cache[1431] ?? DecodeString(1431, 24617, 0);

        public static string eat() => Cache[1432] ?? DecodeString(1432, 24617, 0);

        public static string eau() => Cache[1433] ?? DecodeString(1433, 24617, 0);

        public static string eav() => Cache[1434] ?? DecodeString(1434, 24617, 0);

        public static string eaw() => Cache[1435] ?? DecodeString(1435, 24617, 0);

        public static string eax() => Cache[1436] ?? DecodeString(1436, 24617, 0);

        public static string eay() => Cache[1437] ?? DecodeString(1437, 24617, 0);

        public static string eaz() => Cache[1438] ?? DecodeString(1438, 24617, 0);

        public static string eba() => Cache[1439] ?? DecodeString(1439, 24617, 0);

        public static string ebb() => Cache[1440] ?? DecodeString(1440, 24617, 0);

        public static string ebc() => Cache[1441] ?? DecodeString(1441, 24617, 0);

        public static string ebd() => Cache[1442] ?? DecodeString(1442, 24617, 0);

        public static string ebe() => Cache[1443] ?? DecodeString(1443, 24617, 0);

        public static string ebf() => Cache[1444] ?? DecodeString(1444, 24617, 0);

        public static string ebg() => Cache[1445] ?? DecodeString(1445, 24617, 0);

        public static string ebh() => Cache[1446] ?? DecodeString(1446, 24617, 0);

        public static string ebi() => Cache[1447] ?? DecodeString(1447, 24617, 0);

        public static string ebj() => Cache[1448] ?? DecodeString(1448, 24617, 0);

        public static string ebk() => Cache[1449] ?? DecodeString(1449, 24617, 0);

        public static string ebl() => Cache[1450] ?? DecodeString(1450, 24617, 0);

        public static string ebm() => Cache[1451] ?? DecodeString(1451, 24617, 0);

        public static string ebn() => Cache[1452] ?? DecodeString(1452, 24617, 0);

        public static string ebo() => Cache[1453] ?? DecodeString(1453, 24617, 0);

        public static string ebp() => Cache[1454] ?? DecodeString(1454, 24617, 0);

        public static string ebq() => Cache[1455] ?? DecodeString(1455, 24617, 0);

        public static string ebr() => Cache[1456] ?? DecodeString(1456, 24617, 0);

        public static string ebs() => Cache[1457] ?? DecodeString(1457, 24617, 0);

        public static string ebt() => Cache[1458] ?? DecodeString(1458, 24617, 0);

        public static string ebu() => Cache[1459] ?? DecodeString(1459, 24617, 0);

        public static string ebv() => Cache[1460] ?? DecodeString(1460, 24617, 0);

        public static string ebw() => Cache[1461] ?? DecodeString(1461, 24617, 0);

        public static string ebx() => Cache[1462] ?? DecodeString(1462, 24617, 0);

        public static string eby() => Cache[1463] ?? DecodeString(1463, 24617, 0);

        public static string ebz() => Cache[1464] ?? DecodeString(1464, 24617, 0);

        public static string eca() => Cache[1465] ?? DecodeString(1465, 24617, 0);

        public static string ecb() => Cache[1466] ?? DecodeString(1466, 24617, 0);

        public static string ecc() => Cache[1467] ?? DecodeString(1467, 24617, 0);

        public static string ecd() => Cache[1468] ?? DecodeString(1468, 24617, 0);

        public static string ece() => Cache[1469] ?? DecodeString(1469, 24617, 0);

        public static string ecf() => Cache[1470] ?? DecodeString(1470, 24617, 0);

        public static string ecg() => Cache[1471] ?? DecodeString(1471, 24617, 0);

        public static string ech() => Cache[1472] ?? DecodeString(1472, 24617, 0);

        public static string eci() => Cache[1473] ?? DecodeString(1473, 24617, 0);

        public static string ecj() => Cache[1474] ?? DecodeString(1474, 24617, 0);

        public static string eck() => Cache[1475] ?? DecodeString(1475, 24617, 0);

        public static string ecl() => Cache[1476] ?? DecodeString(1476, 24617, 0);

        public static string ecm() => Cache[1477] ?? DecodeString(1477, 24617, 0);

        public static string ecn() => Cache[1478] ?? DecodeString(1478, 24617, 0);

        public static string eco() => Cache[1479] ?? DecodeString(1479, 24617, 0);

        public static string ecp() => Cache[1480] ?? DecodeString(1480, 24617, 0);

        public static string ecq() => Cache[1481] ?? DecodeString(1481, 24617, 0);

        public static string ecr() => Cache[1482] ?? DecodeString(1482, 24617, 0);

        public static string ecs() => Cache[1483] ?? DecodeString(1483, 24617, 0);

        public static string ect() => Cache[1484] ?? DecodeString(1484, 24617, 0);

        public static string ecu() => Cache[1485] ?? DecodeString(1485, 24617, 0);

        public static string ecv() => Cache[1486] ?? DecodeString(1486, 24617, 0);

        public static string ecw() => Cache[1487] ?? DecodeString(1487, 24617, 0);

        public static string ecx() => Cache[1488] ?? DecodeString(1488, 24617, 0);

        public static string ecy() => Cache[1489] ?? DecodeString(1489, 24617, 0);

        public static string ecz() => Cache[1490] ?? DecodeString(1490, 24617, 0);

        public static string eda() => Cache[1491] ?? DecodeString(1491, 24617, 0);

        public static string edb() => Cache[1492] ?? DecodeString(1492, 24617, 0);
    }
}
