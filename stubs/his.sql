-- Stand-in for the HIS database, which is another program's: just the tables and columns that the SQL in src/ reads.
-- It can be loaded again over itself.
CREATE DATABASE IF NOT EXISTS hosdata CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS hos CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS pt CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS pcu CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS opd CHARACTER SET utf8mb4;

CREATE TABLE IF NOT EXISTS hosdata.`user` (
    userid VARCHAR(20) PRIMARY KEY, userlogin VARCHAR(50), username VARCHAR(100), sex VARCHAR(1), dob DATE,
    cid VARCHAR(13), groupcode VARCHAR(10), position VARCHAR(10), `password` VARCHAR(50), npass VARCHAR(50),
    netpass VARCHAR(50), status VARCHAR(10),
    `master` VARCHAR(1), card VARCHAR(1), scr VARCHAR(1), inv VARCHAR(1), er VARCHAR(1), ward VARCHAR(1),
    adm VARCHAR(1), lab VARCHAR(1), xray VARCHAR(1), dent VARCHAR(1), drug VARCHAR(1), stat VARCHAR(1),
    oroom VARCHAR(1), lr VARCHAR(1), bill VARCHAR(1), wel VARCHAR(1), pcu VARCHAR(1), hph VARCHAR(1), pt VARCHAR(1),
    data_del_up VARCHAR(1), data_secret VARCHAR(1), counsellor VARCHAR(1), hid_data VARCHAR(1), histpt VARCHAR(1),
    tdrug VARCHAR(1), rm VARCHAR(1), radio VARCHAR(1), food VARCHAR(1), stock VARCHAR(1), health VARCHAR(1),
    plan VARCHAR(1), repmenu VARCHAR(1), toolmenu VARCHAR(1), rep_indiv VARCHAR(1), sendtoso VARCHAR(1),
    setptclass VARCHAR(1), saveorder VARCHAR(1), saveorder_ipd VARCHAR(1), print_hist VARCHAR(1),
    new_order_opd VARCHAR(1), movein VARCHAR(1), moveout VARCHAR(1), doc_dep VARCHAR(10)
);
CREATE TABLE IF NOT EXISTS hosdata.confighos (
    codehos VARCHAR(5), nameHos VARCHAR(100), address VARCHAR(100), tambon VARCHAR(50), amphur VARCHAR(50),
    province VARCHAR(50), zipcode VARCHAR(5), phone VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS hos.clinic (`code` VARCHAR(10) PRIMARY KEY, `NAME` VARCHAR(100), depart VARCHAR(10), stdcode VARCHAR(10));
CREATE TABLE IF NOT EXISTS hos.codeinhos (codechk VARCHAR(5), `code` VARCHAR(5), `name` VARCHAR(100), PRIMARY KEY (codechk, `code`));
CREATE TABLE IF NOT EXISTS hos.nations (`code` VARCHAR(5) PRIMARY KEY, `NAME` VARCHAR(100));
CREATE TABLE IF NOT EXISTS hos.addresses (`CODE` VARCHAR(6) PRIMARY KEY, `NAME` VARCHAR(100));
CREATE TABLE IF NOT EXISTS hos.occupations (occupa VARCHAR(5) PRIMARY KEY, `NAME` VARCHAR(100));
CREATE TABLE IF NOT EXISTS hos.groupuser (groupcode VARCHAR(10) PRIMARY KEY, groupname VARCHAR(100));
CREATE TABLE IF NOT EXISTS hos.userposition (posCode VARCHAR(10) PRIMARY KEY, posname VARCHAR(100));

CREATE TABLE IF NOT EXISTS pt.pt (
    hn VARCHAR(10) PRIMARY KEY, regdate DATE, cardid VARCHAR(17), passport VARCHAR(20), pttitle VARCHAR(20),
    ptfname VARCHAR(50), ptlname VARCHAR(50), ptsex VARCHAR(1), ptdob DATE, married VARCHAR(5), ptnation VARCHAR(5),
    ptrace VARCHAR(5), religion VARCHAR(5), ptaddress VARCHAR(50), ptvillage VARCHAR(5), ptprovince VARCHAR(2),
    ptamphur VARCHAR(2), pttambon VARCHAR(2), ptphone VARCHAR(20), ptoccupat VARCHAR(5), mottitle VARCHAR(20),
    motfname VARCHAR(50), motlname VARCHAR(50), fattitle VARCHAR(20), fatfname VARCHAR(50), fatlname VARCHAR(50),
    user_update VARCHAR(20)
);
CREATE TABLE IF NOT EXISTS pt.ptdead (hn VARCHAR(10) PRIMARY KEY);
CREATE TABLE IF NOT EXISTS pcu.person (hn VARCHAR(10) PRIMARY KEY, typearea VARCHAR(1));

CREATE TABLE IF NOT EXISTS opd.opd (regdate DATE, hn VARCHAR(10), frequency INT, PRIMARY KEY (regdate, hn, frequency));
