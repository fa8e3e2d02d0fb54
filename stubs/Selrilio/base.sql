-- Stand-in for the platform's base (Selrilio, Firebird 3): the tables the jobs read and write,
-- and the configuration rows the platform's collect actions CollectDocAlg/CollectDocReq read.

-- Export of the configuration documents' algorithms and properties (written by the jobs).
create generator GENPACKET;
create generator GENXADMVIEW;
create table XADMVIEW (
  ID bigint not null primary key, IDPACK bigint, IDCFG bigint, NAMECFG varchar(100),
  IDINTF bigint, NAMEINTF varchar(100), CONCEPTOBJ bigint, IDOBJ bigint, NAMEOBJ varchar(200),
  STATEID bigint, STATENAME varchar(100), STATEHIDE smallint,
  PROPCONCEPT bigint, PROPID bigint, PROPNAME varchar(200), PROPMENU smallint,
  PROPMENUTEXT varchar(200), PROPBUTTON smallint, PROPONOFF smallint, PROPREADONLY smallint,
  PROPHOTKEY varchar(20), PROPINT1 integer, PROPINT2 integer, PROPINT3 integer);

set term ^ ;
create trigger XADMVIEW_ID for XADMVIEW before insert as
begin
  if (new.ID is null) then new.ID = gen_id(GENXADMVIEW, 1);
end^
set term ; ^

-- Configurations (one is current), their document states, and the states' algorithms (KIND 'A')
-- and properties (KIND 'R').
create table CFG (ID bigint not null primary key, NAME varchar(100), ISCURRENT smallint);
create table CFGSTATE (ID bigint not null primary key, IDCFG bigint, IDINTF bigint,
  NAMEINTF varchar(100), CONCEPTOBJ bigint, IDOBJ bigint, NAMEOBJ varchar(200), NAME varchar(100),
  HIDENEXT smallint);
create table CFGITEM (ID bigint not null primary key, IDSTATE bigint, KIND char(1), CONCEPT bigint,
  NAME varchar(200), PROPMENU smallint, TEXTPROPMENU varchar(200), PROPBUTTON smallint,
  PROPOFF smallint, PROPREADONLY smallint, PROPHOTKEY varchar(20), AVAILABILITY integer,
  VISIBILITY integer, AVAILABILITYREADONLY integer, VISIBILITYREADONLY smallint);

-- Directory (LID1 is the parent: the directory root or the record's type) and its notes.
create table LIB (LID bigint not null primary key, LID1 bigint, LNAME varchar(200));
create table NAB (NCONCEPT bigint, NIDLIB bigint, NID1 bigint, NTEXT1 varchar(100));

insert into CFG values (1, 'Основная конфигурация', 1);
insert into CFG values (2, 'Архивная конфигурация', 0);
insert into CFGSTATE values (11, 1, 101, 'Склад', 2001, 30001, 'Приходная накладная', 'Черновик', 0);
insert into CFGSTATE values (12, 1, 101, 'Склад', 2001, 30001, 'Приходная накладная', 'Проведён', 1);
insert into CFGSTATE values (13, 1, 101, 'Склад', 2001, 30002, 'Расходная накладная', 'Черновик', 0);
insert into CFGSTATE values (14, 1, 101, 'Склад', 2001, 30002, 'Расходная накладная', 'Проведён', 1);
insert into CFGSTATE values (15, 1, 102, 'Бухгалтерия', 2002, 30003, 'Счёт', 'Новый', 0);
insert into CFGSTATE values (16, 1, 102, 'Бухгалтерия', 2002, 30003, 'Счёт', 'Оплачен', 1);
insert into CFGSTATE values (21, 2, 201, 'Архив', 2001, 30009, 'Акт', 'Закрыт', 0);

-- 120 algorithms (enough for progress in 5% steps) and 40 properties of the current
-- configuration's states, and a few of the archived one.
set term ^ ;
execute block as
declare i integer = 1;
begin
  while (i <= 120) do begin
    insert into CFGITEM values (:i, 11 + mod(:i, 6), 'A', 86001, 'Алгоритм ' || :i, mod(:i, 2),
      'Пункт меню ' || :i, mod(:i, 3), 0, 0, iif(mod(:i, 10) = 0, 'F' || (:i / 10), null), 1, 1, 0, 0);
    i = i + 1;
  end
  i = 1;
  while (i <= 40) do begin
    insert into CFGITEM values (1000 + :i, 11 + mod(:i, 6), 'R', 86002, 'Реквизит ' || :i, 0, null,
      0, mod(:i, 2), mod(:i, 4 ) / 3, null, 1, 1, 0, 0);
    i = i + 1;
  end
  insert into CFGITEM values (2001, 21, 'A', 86001, 'Алгоритм архива', 0, null, 0, 0, 0, null, 1, 1, 0, 0);
  insert into CFGITEM values (2002, 21, 'R', 86002, 'Реквизит архива', 0, null, 0, 0, 0, null, 1, 1, 0, 0);
end^
set term ; ^

insert into LIB values (31500, 0, 'Источники информации о погоде');
insert into LIB values (31501, 31500, 'Гидрометцентр России');
insert into LIB values (31502, 31500, 'Погодный сервис');
insert into LIB values (5000, 0, 'Геопонятия');
insert into LIB values (5101, 5000, 'Страна');
insert into LIB values (5102, 5000, 'Город');
insert into LIB values (5103, 5000, 'Область');
insert into LIB values (5107, 5000, 'Посёлок');
insert into LIB values (5201, 5101, 'Россия');
insert into LIB values (5202, 5102, 'Москва');
insert into LIB values (5203, 5102, 'Тверь');
insert into LIB values (5204, 5103, 'Московская область');
insert into LIB values (5205, 5107, 'Снегири');

-- Locality codes (concept 86031500) of a weather source (NIDLIB) for a locality (NID1).
insert into NAB values (86031500, 31501, 5202, '27612');
insert into NAB values (86031500, 31501, 5205, '27511');
insert into NAB values (86031500, 31502, 5202, 'moscow');
insert into NAB values (86031500, 31502, 5203, 'tver');
