-- Stand-in for the warehouse server (a server that the terminal client talks to): the plainest
-- tables and seed rows the jobs read, and one function for each stored procedure or named
-- statement the code calls. A procedure records its work and gives its result code and message
-- as out parameters. Loaded by Connector when the database does not exist yet.
DROP SCHEMA IF EXISTS public CASCADE;
CREATE SCHEMA public;

-- Common tables ------------------------------------------------------------------------------
CREATE TABLE warehouses (warehouse_id int PRIMARY KEY, name text NOT NULL);
CREATE TABLE users (user_id int PRIMARY KEY, name text NOT NULL, warehouse_id int REFERENCES warehouses);
CREATE TABLE storage_places (
    storage_place_id int PRIMARY KEY, warehouse_id int REFERENCES warehouses, barcode text UNIQUE NOT NULL,
    name text NOT NULL, cells int NOT NULL DEFAULT 0, cells_used int NOT NULL DEFAULT 0,
    cells_open int NOT NULL DEFAULT 0, cells_busy int NOT NULL DEFAULT 0);
CREATE TABLE containers (
    container_id int PRIMARY KEY, warehouse_id int REFERENCES warehouses, code text UNIQUE NOT NULL,
    name text NOT NULL, container_type_id int NOT NULL, storage_place_id int REFERENCES storage_places);
CREATE TABLE goods (goods_id int PRIMARY KEY, name text NOT NULL);
-- What lies where: a row per goods in a container (or loose in a place when container_id is null).
CREATE TABLE stock (
    storage_place_id int REFERENCES storage_places, container_id int REFERENCES containers,
    goods_id int REFERENCES goods, quantity numeric NOT NULL);
-- Documents of every kind; dstate is the state, dconcept the kind.
CREATE TABLE doc (
    did int PRIMARY KEY, dcode text NOT NULL, dstate int NOT NULL, dconcept int NOT NULL, did4 int,
    warehouse_id int REFERENCES warehouses DEFAULT 1);
-- What was done to documents: one row a procedure call that did its work.
CREATE TABLE doc_events (
    id serial PRIMARY KEY, did int, procedure text NOT NULL, user_id int, at timestamp NOT NULL DEFAULT now());

INSERT INTO warehouses VALUES (1, 'Основной склад'), (2, 'Второй склад');
INSERT INTO users VALUES (1, 'Кладовщик', 1), (2, 'Приемщик', 2);
INSERT INTO storage_places VALUES
    (101, 1, 'A-01', 'Стеллаж A-01', 12, 5, 6, 1),
    (102, 1, 'A-02', 'Стеллаж A-02', 8, 8, 0, 0),
    (103, 1, 'B-01', 'Зона приемки B-01', 4, 0, 4, 0),
    (201, 2, 'C-01', 'Стеллаж C-01', 6, 2, 4, 0);
INSERT INTO goods VALUES (1, 'Мука пшеничная 50 кг'), (2, 'Сахар 50 кг'), (3, 'Соль 25 кг');
INSERT INTO containers VALUES
    (501, 1, 'P-0001', 'Паллета P-0001', 1, 101),
    (502, 1, 'P-0002', 'Паллета P-0002', 1, 102),
    (503, 1, 'K-0001', 'Короб K-0001', 2, 101),
    (504, 2, 'P-0003', 'Паллета P-0003', 1, 201);
INSERT INTO stock VALUES (101, 501, 1, 20), (101, 501, 2, 5), (102, 502, 3, 40), (101, 503, 2, 12), (101, NULL, 3, 3), (201, 504, 1, 7);
INSERT INTO doc VALUES
    (6001, 'ИНВ-6001', 20002, 6802, 1, 1),
    (6002, 'ИНВ-6002', 20002, 6802, 2, 1),
    (6003, 'ИНВ-6003', 20002, 6802, NULL, 1),
    (6004, 'ИНВ-6004', 20001, 6802, 3, 1);

-- Terminal forms: the statements of the selection forms --------------------------------------
-- "-1220161363" is the terminal's key of the warehouse (a hidden string); null: every warehouse.
CREATE FUNCTION "SelStoragePlaceForm_List"("-1220161363" int DEFAULT NULL)
RETURNS TABLE ("StoragePlaceValue" text, name text) AS $$
    SELECT barcode, name FROM storage_places WHERE $1 IS NULL OR warehouse_id = $1 ORDER BY barcode
$$ LANGUAGE sql;

CREATE FUNCTION "SelStoragePlaceForm_Validate"(control_value text, "-1220161363" int DEFAULT NULL)
RETURNS TABLE ("StoragePlaceId" int, name text) AS $$
    SELECT storage_place_id, name FROM storage_places WHERE barcode = $1 AND ($2 IS NULL OR warehouse_id = $2)
$$ LANGUAGE sql;

CREATE FUNCTION "StoragePlace_Info"("StoragePlaceValue" text)
RETURNS TABLE ("StoragePlaceId" int, "StoragePlaceName" text, "CountPlace" int, "CountPlaceUsed" int, "CountPlaceOpen" int, "CountPlaceBusy" int) AS $$
    SELECT storage_place_id, name, cells, cells_used, cells_open, cells_busy FROM storage_places WHERE barcode = $1
$$ LANGUAGE sql;

CREATE FUNCTION "StoragePlace_Goods"("StoragePlaceId" int)
RETURNS TABLE (name text, quantity numeric) AS $$
    SELECT g.name, sum(s.quantity) FROM stock s JOIN goods g USING (goods_id)
    WHERE s.storage_place_id = $1 GROUP BY g.name ORDER BY g.name
$$ LANGUAGE sql;

CREATE FUNCTION "SelContainerForm_List"()
RETURNS TABLE ("Container" text, name text) AS $$
    SELECT code, name FROM containers ORDER BY code
$$ LANGUAGE sql;

CREATE FUNCTION "SelContainerForm_Validate"(control_value text)
RETURNS TABLE ("ContainerId" int, name text) AS $$
    SELECT container_id, name FROM containers WHERE code = $1
$$ LANGUAGE sql;

CREATE FUNCTION "Container_Info"("Container" text)
RETURNS TABLE ("ContainerId" int, "ContainerName" text, "ContainerType" int) AS $$
    SELECT container_id, name, container_type_id FROM containers WHERE code = $1
$$ LANGUAGE sql;

CREATE FUNCTION "Container_Goods"("ContainerId" int)
RETURNS TABLE (name text, quantity numeric) AS $$
    SELECT g.name, sum(s.quantity) FROM stock s JOIN goods g USING (goods_id)
    WHERE s.container_id = $1 GROUP BY g.name ORDER BY g.name
$$ LANGUAGE sql;

-- FixTaskWorksAlgorithm: the start of work on a document.
CREATE FUNCTION "FixTaskWorks_DocStartWork"("DocId" int, "UserId" int, OUT result int, OUT message text) AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM doc WHERE did = "DocId") THEN
        result := 0; message := 'Документ ' || "DocId" || ' не найден'; RETURN;
    END IF;
    INSERT INTO doc_events (did, procedure, user_id) VALUES ("DocId", 'DocStartWork', "UserId");
    result := 1;
END $$ LANGUAGE plpgsql;

-- 911703, 911705: inventory lists (kind 6802) before export, before and after import -----------
CREATE FUNCTION record_doc_event(p_did int, p_user int, p_procedure text, p_done text, OUT result int, OUT message text) AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM doc WHERE did = p_did AND dconcept = 6802) THEN
        result := 0; message := 'Инвентаризационный лист ' || coalesce(p_did::text, '') || ' не найден'; RETURN;
    END IF;
    INSERT INTO doc_events (did, procedure, user_id) VALUES (p_did, p_procedure, p_user);
    result := 1;
    message := 'Инвентаризационный лист ' || (SELECT dcode FROM doc WHERE did = p_did) || ': ' || p_done;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION "TSD_A_6802_BEFORE_EXPORT"("DocId" int, "UserId" int, OUT result int, OUT message text) AS $$
    SELECT * FROM record_doc_event($1, $2, 'TSD_A_6802_BEFORE_EXPORT', 'подготовлен к выгрузке на терминал')
$$ LANGUAGE sql;

CREATE FUNCTION "TSD_A_6802_BEFORE_IMPORT"("DocId" int, "UserId" int, OUT result int, OUT message text) AS $$
    SELECT * FROM record_doc_event($1, $2, 'TSD_A_6802_BEFORE_IMPORT', 'подготовлен к загрузке с терминала')
$$ LANGUAGE sql;

CREATE FUNCTION "TSD_A_6802_AFTER_IMPORT"("DocId" int, "UserId" int, OUT result int, OUT message text) AS $$
    SELECT * FROM record_doc_event($1, $2, 'TSD_A_6802_AFTER_IMPORT', 'загружен с терминала')
$$ LANGUAGE sql;

-- 911709, 911714, 911732 ----------------------------------------------------------------------
-- 911709: placement of pallets to picking locations. The container types a warehouse may
-- process; a place is allowed for a pallet while it has open cells.
CREATE TABLE container_type_processing (warehouse_id int REFERENCES warehouses, container_type_id int NOT NULL);
INSERT INTO container_type_processing VALUES (1, 1);
-- One row a placement done.
CREATE TABLE placements (
    id serial PRIMARY KEY, warehouse_id int, user_id int, container_id int REFERENCES containers,
    storage_place_id int REFERENCES storage_places, barcode text, at timestamp NOT NULL DEFAULT now());

-- The places of the warehouse a pallet of an allowed type may go to (codes 20209: a new pallet,
-- 20211: a pallet that already stands in a place). The place the terminal holds comes as a required
-- argument; the list does not depend on it.
CREATE FUNCTION "Stnd_GetSelStoragePlaceListAllowingProcessing"("@warehouse_id" int, "@user_id" int, "@container_code" text,
    "@storage_place_id" int, OUT "@result" int, OUT message text, OUT places text) AS $$
DECLARE c containers;
BEGIN
    SELECT * INTO c FROM containers WHERE code = "@container_code" AND warehouse_id = "@warehouse_id";
    IF c IS NULL THEN
        "@result" := 0; message := 'Паллета ' || coalesce("@container_code", '') || ' не найдена на складе'; RETURN;
    END IF;
    IF NOT EXISTS (SELECT 1 FROM container_type_processing WHERE warehouse_id = "@warehouse_id" AND container_type_id = c.container_type_id) THEN
        "@result" := 0; message := 'Тара ' || c.code || ' не обрабатывается на этом складе'; RETURN;
    END IF;
    SELECT string_agg(barcode, ', ' ORDER BY barcode) INTO places FROM storage_places
    WHERE warehouse_id = "@warehouse_id" AND cells_open > 0 AND storage_place_id IS DISTINCT FROM c.storage_place_id;
    IF places IS NULL THEN
        "@result" := 0; message := 'Нет мест с открытыми ячейками для ' || c.code; RETURN;
    END IF;
    "@result" := CASE WHEN c.storage_place_id IS NULL THEN 20209 ELSE 20211 END;
END $$ LANGUAGE plpgsql;

-- Places the pallet in the scanned place: records the placement, moves the pallet and its goods,
-- takes an open cell of the new place and frees one of the old.
CREATE FUNCTION "Stnd_ExecuteBarCodeAsStoragePlacePlacement"("@warehouse_id" int, "@user_id" int, "@container_code" text,
    "@storage_place_id" int, "@barcode" text, OUT "@result" int, OUT message text) AS $$
DECLARE c containers; p storage_places;
BEGIN
    SELECT * INTO c FROM containers WHERE code = "@container_code" AND warehouse_id = "@warehouse_id";
    SELECT * INTO p FROM storage_places WHERE storage_place_id = "@storage_place_id" AND barcode = "@barcode";
    IF c IS NULL OR NOT EXISTS (SELECT 1 FROM container_type_processing WHERE warehouse_id = "@warehouse_id" AND container_type_id = c.container_type_id) THEN
        "@result" := 0; message := 'Паллета ' || coalesce("@container_code", '') || ' не может быть размещена'; RETURN;
    END IF;
    IF p IS NULL OR p.warehouse_id IS DISTINCT FROM "@warehouse_id" THEN
        "@result" := 0; message := 'Место ' || coalesce("@barcode", '') || ' не на этом складе'; RETURN;
    END IF;
    IF p.storage_place_id = c.storage_place_id THEN
        "@result" := 0; message := 'Паллета ' || c.code || ' уже в месте ' || p.barcode; RETURN;
    END IF;
    IF p.cells_open <= 0 THEN
        "@result" := 0; message := 'В месте ' || p.barcode || ' нет открытых ячеек'; RETURN;
    END IF;
    INSERT INTO placements (warehouse_id, user_id, container_id, storage_place_id, barcode)
    VALUES ("@warehouse_id", "@user_id", c.container_id, p.storage_place_id, "@barcode");
    UPDATE storage_places SET cells_used = cells_used + 1, cells_open = cells_open - 1 WHERE storage_place_id = p.storage_place_id;
    UPDATE storage_places SET cells_used = cells_used - 1, cells_open = cells_open + 1 WHERE storage_place_id = c.storage_place_id;
    UPDATE containers SET storage_place_id = p.storage_place_id WHERE container_id = c.container_id;
    UPDATE stock SET storage_place_id = p.storage_place_id WHERE container_id = c.container_id;
    "@result" := 1; message := 'Паллета ' || c.code || ' размещена в ' || p.barcode;
END $$ LANGUAGE plpgsql;

-- 911714: orders to cancel a redeem. The terminal names the procedure and its parameters by
-- hidden strings: IN manufacturer "-1631903134", spare part "-1631903152", IMEI "-1631903138";
-- OUT flag "-1631903070" (bit 0: done, bit 1: show the message), done "-1631903087", message
-- "-1631903012". An IMEI already in an order is refused.
CREATE TABLE cancel_redeem_orders (
    id serial PRIMARY KEY, manufacturer text, spare text, imei text, at timestamp NOT NULL DEFAULT now());

CREATE FUNCTION "-1631903156"("-1631903134" text DEFAULT NULL, "-1631903152" text DEFAULT NULL, "-1631903138" text DEFAULT NULL,
    OUT "-1631903070" int, OUT "-1631903087" boolean, OUT "-1631903012" text) AS $$
DECLARE other int;
BEGIN
    SELECT id INTO other FROM cancel_redeem_orders WHERE imei = nullif("-1631903138", '');
    IF other IS NOT NULL THEN
        "-1631903070" := 2; "-1631903087" := false;
        "-1631903012" := 'IMEI ' || "-1631903138" || ' уже в заявке ' || other; RETURN;
    END IF;
    INSERT INTO cancel_redeem_orders (manufacturer, spare, imei)
    VALUES (nullif("-1631903134", ''), nullif("-1631903152", ''), nullif("-1631903138", ''));
    "-1631903070" := 1; "-1631903087" := true;
END $$ LANGUAGE plpgsql;

-- 911732: pallet storage places with their status (an item of the list 'storage_places') and
-- the goods a place holds.
CREATE TABLE item_names (list text, item int, name text NOT NULL, PRIMARY KEY (list, item));
INSERT INTO item_names VALUES ('storage_places', 1, 'Активен'), ('storage_places', 2, 'Заблокирован');
CREATE TABLE pallet_storage_place_status (storage_place_id int PRIMARY KEY REFERENCES storage_places, status int NOT NULL);
INSERT INTO pallet_storage_place_status VALUES (101, 1), (102, 1), (103, 2), (201, 1);
CREATE VIEW pallet_storage_places AS
    SELECT sp.storage_place_id AS sc_storage_place_id, sp.barcode, sp.name AS storage_place_short_name, s.status
    FROM storage_places sp JOIN pallet_storage_place_status s USING (storage_place_id) ORDER BY sp.barcode;

CREATE FUNCTION getitemname(list text, item int) RETURNS text AS $$
    SELECT name FROM item_names WHERE item_names.list = $1 AND item_names.item = $2
$$ LANGUAGE sql;

-- The goods of a place (null: any) in a warehouse (null: any), of a goods item (null: any).
CREATE FUNCTION tfncgetinventoriesbypartialstoragecoefficient(warehouse_id int, goods_id int, storage_place_id int)
RETURNS TABLE (tfbtrgoodsfullname text, ttransitgoodstotalcount numeric, tsc_nomenclature_id int) AS $$
    SELECT g.name, sum(s.quantity), g.goods_id FROM stock s JOIN goods g USING (goods_id) JOIN storage_places sp USING (storage_place_id)
    WHERE ($1 IS NULL OR sp.warehouse_id = $1) AND ($2 IS NULL OR g.goods_id = $2) AND ($3 IS NULL OR s.storage_place_id = $3)
    GROUP BY g.goods_id, g.name ORDER BY g.name
$$ LANGUAGE sql;
-- (end of 911709, 911714, 911732)


-- 911724, 911734, 911716, 911722 --------------------------------------------------------------
-- 911724: moving documents (kind 911724). Each takes goods to its cell; move_plan holds the lines
-- to move (a container and how much), move_confirm the lines the terminal confirmed.
INSERT INTO doc VALUES (7241, 'ПЕР-7241', 1, 911724, NULL, 1), (7242, 'ПЕР-7242', 1, 911724, NULL, 1);
CREATE TABLE move_docs (did int PRIMARY KEY REFERENCES doc, storage_place_id int REFERENCES storage_places, user_id int REFERENCES users);
CREATE TABLE move_plan (did int REFERENCES move_docs, container_id int REFERENCES containers, quantity numeric NOT NULL);
CREATE TABLE move_confirm (
    id serial PRIMARY KEY, did int REFERENCES move_docs, container_id int REFERENCES containers,
    quantity numeric NOT NULL, user_id int, at timestamp NOT NULL DEFAULT now());
INSERT INTO move_docs VALUES (7241, 103, 1), (7242, 102, 1);
INSERT INTO move_plan VALUES (7241, 501, 20), (7241, 503, 12), (7242, 502, 40);

-- The document list: the open moving documents of the warehouse.
CREATE FUNCTION "sp_CreateDoc"("PERSON_WAREHOUSE_ID" int DEFAULT NULL)
RETURNS TABLE (did int, "docNum" text, "cellNum" text, barcode text, "userName" text) AS $$
    SELECT d.did, d.dcode, sp.name, sp.barcode, u.name
    FROM doc d JOIN move_docs m USING (did) JOIN storage_places sp USING (storage_place_id) LEFT JOIN users u USING (user_id)
    WHERE d.dconcept = 911724 AND d.dstate = 1 AND ($1 IS NULL OR d.warehouse_id = $1) ORDER BY d.did
$$ LANGUAGE sql;

-- Checks a typed document: an open moving document of the warehouse, with its counts of lines.
CREATE FUNCTION "sp_FinishDoc"(control_value text, "PERSON_WAREHOUSE_ID" int DEFAULT NULL)
RETURNS TABLE (did int, "Принят документ" text, "Строки к перемещению" bigint, "Строки для подтверждения" bigint) AS $$
    SELECT d.did, d.dcode,
        (SELECT count(*) FROM move_plan p WHERE p.did = d.did),
        (SELECT count(*) FROM move_plan p WHERE p.did = d.did
            AND p.quantity > (SELECT coalesce(sum(c.quantity), 0) FROM move_confirm c WHERE c.did = p.did AND c.container_id = p.container_id))
    FROM doc d
    WHERE d.did::text = $1 AND d.dconcept = 911724 AND d.dstate = 1 AND ($2 IS NULL OR d.warehouse_id = $2)
$$ LANGUAGE sql;

-- Records a confirmed line: the container must be in the document, the quantity within what is left.
CREATE FUNCTION "SQL_911_7_2_4/sp_AddToConfirmDetail"("DOC_ID" int, "USER_ID" int, "CONTAINER_ID" int, "INPUT_QUANTITY" numeric,
    OUT "MESSAGE_ID" int, OUT message text) AS $$
DECLARE
    planned numeric;
    left_over numeric;
BEGIN
    SELECT sum(quantity) INTO planned FROM move_plan WHERE did = "DOC_ID" AND container_id = "CONTAINER_ID";
    IF planned IS NULL THEN
        "MESSAGE_ID" := 0;
        message := 'Тары ' || coalesce((SELECT code FROM containers WHERE container_id = "CONTAINER_ID"), '') || ' нет в документе';
        RETURN;
    END IF;
    left_over := planned - (SELECT coalesce(sum(quantity), 0) FROM move_confirm WHERE did = "DOC_ID" AND container_id = "CONTAINER_ID");
    IF "INPUT_QUANTITY" > left_over THEN
        "MESSAGE_ID" := 0; message := 'Осталось переместить ' || left_over; RETURN;
    END IF;
    INSERT INTO move_confirm (did, container_id, quantity, user_id) VALUES ("DOC_ID", "CONTAINER_ID", "INPUT_QUANTITY", "USER_ID");
    "MESSAGE_ID" := 1; message := 'Строка записана';
END $$ LANGUAGE plpgsql;

-- Ends the work on a moving document: it is closed with the lines confirmed so far.
CREATE FUNCTION "SQL_911_7_2_4/sp_ProcessDocEndWork"("DOC_ID" int, "USER_ID" int, OUT "MESSAGE_ID" int, OUT message text) AS $$
BEGIN
    UPDATE doc SET dstate = 2 WHERE did = "DOC_ID" AND dconcept = 911724 AND dstate = 1;
    IF NOT FOUND THEN
        "MESSAGE_ID" := 0; message := 'Документ ' || coalesce("DOC_ID"::text, '') || ' не открыт'; RETURN;
    END IF;
    INSERT INTO doc_events (did, procedure, user_id) VALUES ("DOC_ID", 'sp_ProcessDocEndWork', "USER_ID");
    "MESSAGE_ID" := 1;
    message := 'Документ ' || (SELECT dcode FROM doc WHERE did = "DOC_ID") || ' завершен, строк: ' || (SELECT count(*) FROM move_confirm WHERE did = "DOC_ID");
END $$ LANGUAGE plpgsql;

-- 911734: receiving documents (kind 911734) in packaging; idoc_places holds each container accepted
-- for a document and the place it went to.
INSERT INTO doc VALUES (7341, 'ПРМ-7341', 1, 911734, NULL, 1), (7342, 'ПРМ-7342', 1, 911734, NULL, 1);
CREATE TABLE idoc_places (
    id serial PRIMARY KEY, did int REFERENCES doc, container_id int REFERENCES containers,
    storage_place_id int REFERENCES storage_places, user_id int, at timestamp NOT NULL DEFAULT now());
INSERT INTO idoc_places (did, container_id, storage_place_id, user_id) VALUES (7341, 502, 102, 1);

CREATE FUNCTION "IDoc_AcceptDocumentReceivingDocs_SelectDoc@singledoc"("@warehouseid" int DEFAULT NULL)
RETURNS TABLE ("DID" int, "DOCNUMBER" text) AS $$
    SELECT did, dcode FROM doc WHERE dconcept = 911734 AND dstate = 1 AND ($1 IS NULL OR warehouse_id = $1) ORDER BY did
$$ LANGUAGE sql;

-- Checks a typed document. DYDOCUMENTINFOID: how many containers were accepted for it (0: none yet).
CREATE FUNCTION "AcceptDocumentReceivingDocs"(control_value text, "@warehouseid" int DEFAULT NULL)
RETURNS TABLE ("DID" int, "DOCNUMBER" text, "DYDOCUMENTINFOID" bigint, "DOCUMENTNUMBER" text, "DOCUMENTSTATUS" int,
    "DOCUMENTWAREHOUSE" int, "Принято тар" bigint) AS $$
    SELECT d.did, d.dcode, n.accepted, d.dcode, d.dstate, d.warehouse_id, n.accepted
    FROM doc d, LATERAL (SELECT count(*) AS accepted FROM idoc_places p WHERE p.did = d.did) n
    WHERE d.did::text = $1 AND d.dconcept = 911734 AND d.dstate = 1 AND ($2 IS NULL OR d.warehouse_id = $2)
$$ LANGUAGE sql;

-- Accepts a container for the document: it must be of the document's warehouse. The document's
-- open line of the container (accepted, not yet placed) is taken up instead of adding one.
CREATE FUNCTION "ft_idoc_add_doc_to_place"(did int, container_id int, "@userid" int, "DOCUMENTWAREHOUSE" int DEFAULT NULL,
    OUT "@vcode" int, OUT message text) AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM doc d WHERE d.did = $1 AND d.dconcept = 911734) THEN
        "@vcode" := 0; message := 'Документ ' || coalesce($1::text, '') || ' не найден'; RETURN;
    END IF;
    IF NOT EXISTS (SELECT 1 FROM containers c WHERE c.container_id = $2 AND c.warehouse_id = $4) THEN
        "@vcode" := 0;
        message := 'Тара ' || coalesce((SELECT code FROM containers c WHERE c.container_id = $2), '') || ' не с этого склада';
        RETURN;
    END IF;
    UPDATE idoc_places p SET user_id = $3, at = now() WHERE p.did = $1 AND p.container_id = $2 AND p.storage_place_id IS NULL;
    IF NOT FOUND THEN
        INSERT INTO idoc_places (did, container_id, user_id) VALUES ($1, $2, $3);
    END IF;
    "@vcode" := 1;
END $$ LANGUAGE plpgsql;

-- Places the container accepted last for the document. "barcode" identifies the place: its
-- barcode or its id; the place must be of the document's warehouse.
CREATE FUNCTION "ft_idoc_add_doc_to_place_getstorageid"(did int, barcode text, container_id int, "@userid" int,
    OUT "@vcode" int, OUT message text) AS $$
DECLARE
    place int;
    line int;
BEGIN
    SELECT sp.storage_place_id INTO place FROM storage_places sp JOIN doc d ON d.warehouse_id = sp.warehouse_id
    WHERE d.did = $1 AND (sp.barcode = $2 OR sp.storage_place_id::text = $2);
    IF place IS NULL THEN
        "@vcode" := 0; message := 'Место хранения не с этого склада'; RETURN;
    END IF;
    SELECT max(p.id) INTO line FROM idoc_places p WHERE p.did = $1 AND p.container_id = $3 AND p.storage_place_id IS NULL;
    IF line IS NULL THEN
        "@vcode" := 0; message := 'Тара не принята по документу'; RETURN;
    END IF;
    UPDATE idoc_places SET storage_place_id = place, user_id = $4 WHERE id = line;
    UPDATE containers c SET storage_place_id = place WHERE c.container_id = $3;
    UPDATE stock s SET storage_place_id = place WHERE s.container_id = $3;
    "@vcode" := 1;
END $$ LANGUAGE plpgsql;

-- 911716: the customer's reference files. CCRefId is the Id of the file's CC record, a row of the
-- same table; Detected is the file detection flag.
CREATE TABLE "CustomerReferenceFile" ("Id" int PRIMARY KEY, "FileName" text NOT NULL, "CCRefId" int, "Detected" boolean NOT NULL DEFAULT false);
INSERT INTO "CustomerReferenceFile" VALUES
    (1, 'price.xml', NULL, false), (2, 'units.xml', NULL, false), (3, 'stock.xml', 99, true),
    (4, 'goods.xml', 5, true), (5, 'goods.xml', NULL, true);

-- Sets the detection flag of a file, creating its CC record when its CCRefId matches none.
CREATE FUNCTION "dbo.CreateCCReferenceFileRecord"("Id" int, OUT "ReturnCode" int, OUT message text) AS $$
DECLARE
    f "CustomerReferenceFile";
    cc int;
BEGIN
    SELECT * INTO f FROM "CustomerReferenceFile" r WHERE r."Id" = $1;
    IF NOT FOUND THEN
        "ReturnCode" := 0; message := 'Справочный файл ' || coalesce($1::text, '') || ' не найден'; RETURN;
    END IF;
    SELECT r."Id" INTO cc FROM "CustomerReferenceFile" r WHERE r."Id" = f."CCRefId";
    IF cc IS NULL THEN
        INSERT INTO "CustomerReferenceFile" ("Id", "FileName", "Detected")
        SELECT max(r."Id") + 1, f."FileName", true FROM "CustomerReferenceFile" r RETURNING "CustomerReferenceFile"."Id" INTO cc;
    END IF;
    UPDATE "CustomerReferenceFile" r SET "CCRefId" = cc, "Detected" = true WHERE r."Id" = $1;
    "ReturnCode" := 1; message := 'Файл ' || f."FileName" || ': флаг обнаружения установлен, запись ' || cc;
END $$ LANGUAGE plpgsql;
-- (end of 911724, 911734, 911716, 911722)


-- 911730, 911731 ------------------------------------------------------------------------------
-- Full repair (document kind 9130, state 20200 waits for it, 20203 repaired): a document lists its
-- damaged containers, whose goods go into new containers. A document may have a controlled-event
-- variant that repackages it (911731) and the container kept for that repackaging.
CREATE TABLE fix_docs (did int PRIMARY KEY REFERENCES doc, created date NOT NULL, variant_id int, repack_container_id int);
CREATE TABLE fix_doc_containers (did int REFERENCES fix_docs, container_id int REFERENCES containers);
-- Controlled-event variants, and which of them and which container types each algorithm takes.
CREATE TABLE event_variants (did int PRIMARY KEY, name text NOT NULL, dock int, dk int);
CREATE TABLE event_variant_settings (algorithm_id int NOT NULL, ndockind int, dk int, container_type_id int NOT NULL);
-- The quantities recorded for a container within a document or variant.
CREATE TABLE fix_lines (
    id serial PRIMARY KEY, did int NOT NULL, container_id int NOT NULL REFERENCES containers,
    quantity numeric NOT NULL, user_id int);

INSERT INTO storage_places VALUES
    (301, 1, 'D-01', 'Зона ремонта D-01', 4, 1, 3, 0),
    (302, 1, 'D-02', 'Зона ремонта D-02', 4, 1, 3, 0),
    (303, 1, 'D-03', 'Зона ремонта D-03', 4, 1, 3, 0);
INSERT INTO containers VALUES
    (511, 1, 'R-0001', 'Паллета R-0001 (повреждена)', 1, 301),
    (512, 1, 'R-0002', 'Паллета R-0002 (повреждена)', 1, 303),
    (513, 1, 'R-0003', 'Паллета R-0003 (повреждена)', 1, 302),
    (521, 1, 'N-0001', 'Паллета N-0001', 1, NULL),
    (522, 1, 'N-0002', 'Паллета N-0002', 1, NULL);
INSERT INTO stock VALUES (301, 511, 1, 8), (303, 512, 3, 6), (302, 513, 2, 10);
INSERT INTO doc VALUES
    (7001, 'ПР-7001', 20200, 9130, NULL, 1),
    (7002, 'ПР-7002', 20200, 9130, NULL, 1),
    (7003, 'ПР-7003', 20203, 9130, NULL, 1);
INSERT INTO fix_docs VALUES (7001, '2024-03-11', 31, NULL), (7002, '2025-01-20', NULL, NULL), (7003, '2023-06-02', NULL, NULL);
INSERT INTO fix_doc_containers VALUES (7001, 513), (7002, 511), (7002, 512);
INSERT INTO event_variants VALUES (31, 'Пересыпание в паллету', 9131, 5), (32, 'Перевеска короба', 9131, 6);
INSERT INTO event_variant_settings VALUES (911729, 9131, NULL, 1), (911731, NULL, 5, 1);

-- The documents that wait for full repair, and the check of one typed.
CREATE FUNCTION "UC_p_Storage_GetDocumentFixListInfo"()
RETURNS TABLE ("DocId" int, number text, year int) AS $$
    SELECT d.did, d.dcode, extract(year FROM f.created)::int FROM doc d JOIN fix_docs f USING (did)
    WHERE d.dconcept = 9130 AND d.dstate = 20200 ORDER BY d.did
$$ LANGUAGE sql;

CREATE FUNCTION "Storage_GetDocumentFixListInfo.Buf"(control_value text)
RETURNS TABLE ("DocId" int, number text, year int) AS $$
    SELECT * FROM "UC_p_Storage_GetDocumentFixListInfo"() l WHERE l."DocId"::text = $1
$$ LANGUAGE sql;

-- The goods of the document's damaged containers still in them; null when none.
CREATE FUNCTION "UC_p_Storage_IsDocumentReserved"("@d_id" int) RETURNS int AS $$
    SELECT nullif(count(*), 0)::int FROM stock s JOIN fix_doc_containers f USING (container_id) WHERE f.did = $1
$$ LANGUAGE sql;

-- Reload into another container ("@storage_id" is the user): the goods of the document's damaged
-- containers in the place go into the destination container, which is put there. 2: nothing of
-- them is left anywhere; 1: some is left elsewhere.
CREATE FUNCTION "UC_p_Storage_FixDocumentContainerAction"("@storage_id" int, "@place_id_src" int, "@container_id_dst" int, "@d_id" int,
    OUT "@result_buf" int, OUT message text) AS $$
DECLARE moved int;
BEGIN
    IF NOT EXISTS (SELECT 1 FROM containers WHERE container_id = $3) THEN
        "@result_buf" := 0; message := 'Укажите тару, в которую перегрузить товары'; RETURN;
    END IF;
    UPDATE stock s SET container_id = $3 FROM fix_doc_containers f
    WHERE f.did = $4 AND s.container_id = f.container_id AND s.storage_place_id = $2;
    GET DIAGNOSTICS moved = ROW_COUNT;
    IF moved = 0 THEN
        "@result_buf" := 0; message := 'В этом месте хранения нет товаров поврежденной тары документа'; RETURN;
    END IF;
    UPDATE containers SET storage_place_id = $2 WHERE container_id = $3;
    INSERT INTO doc_events (did, procedure, user_id) VALUES ($4, 'FixDocumentContainerAction', $1);
    "@result_buf" := CASE WHEN "UC_p_Storage_IsDocumentReserved"($4) IS NULL THEN 2 ELSE 1 END;
END $$ LANGUAGE plpgsql;

-- Before repackaging: place 0 with "@put_file_container" 1 checks the whole document, another
-- place only the damaged containers there. "@check_flag": the variant that repackages them (0:
-- none); the destination container is kept for it.
CREATE FUNCTION "UC_p_Storage_FixContainerDocumentAction_Check"("@storage_id" int, "@place_id_src" int, "@container_id_dst" int,
    "@put_file_container" int, "@d_id" int, OUT "@result_buf" int, OUT "@check_flag" int, OUT message text) AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM fix_docs WHERE did = $5) THEN
        "@result_buf" := 0; message := 'Документ ' || $5 || ' не найден'; RETURN;
    END IF;
    SELECT coalesce(max(f.variant_id), 0) INTO "@check_flag" FROM fix_docs f WHERE f.did = $5
        AND (($2 = 0 AND $4 = 1) OR EXISTS (SELECT 1 FROM fix_doc_containers c JOIN stock s USING (container_id)
                                           WHERE c.did = $5 AND s.storage_place_id = $2));
    IF "@check_flag" <> 0 THEN
        UPDATE fix_docs SET repack_container_id = $3 WHERE did = $5;
        INSERT INTO doc_events (did, procedure, user_id) VALUES ($5, 'FixContainerDocumentAction_Check', $1);
    END IF;
    "@result_buf" := 1;
END $$ LANGUAGE plpgsql;

-- 20201: the variant's lines have filled the container kept for repackaging; 20200: not yet.
CREATE FUNCTION "UC_p_Storage_IsOrderedFillingContainer"("@d_id" int) RETURNS int AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM fix_docs f JOIN fix_lines l ON l.did = f.variant_id AND l.container_id = f.repack_container_id
                             WHERE f.did = $1) THEN 20201 ELSE 20200 END
$$ LANGUAGE sql;

-- The end of work ("@storage_id" is the user): repaired when the damaged containers are empty,
-- else the document stays in full repair.
CREATE FUNCTION "UC_p_Storage_FixContainerDocumentAction"("@storage_id" int, "@d_id" int, OUT "@result_buf" int, OUT message text) AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM fix_docs WHERE did = $2) THEN
        "@result_buf" := 0; message := 'Документ ' || $2 || ' не найден'; RETURN;
    END IF;
    UPDATE doc SET dstate = CASE WHEN "UC_p_Storage_IsDocumentReserved"($2) IS NULL THEN 20203 ELSE 20200 END WHERE did = $2;
    INSERT INTO doc_events (did, procedure, user_id) VALUES ($2, 'FixContainerDocumentAction', $1);
    "@result_buf" := 1;
    message := 'Документ ' || (SELECT dcode FROM doc WHERE did = $2)
        || CASE (SELECT dstate FROM doc WHERE did = $2) WHEN 20203 THEN ': ремонт завершен' ELSE ': возвращен в полный ремонт' END;
END $$ LANGUAGE plpgsql;

-- Algorithm911728Base: the hint of the quantity step and the quantity recorded for the container.
CREATE FUNCTION "UC_p_Storage_GetPickingHint"("DocId" int, "ContainerId" int DEFAULT NULL) RETURNS SETOF text AS $$
    SELECT 'Тара: ' || code FROM containers WHERE container_id = $2
    UNION ALL SELECT * FROM (SELECT g.name || ': ' || sum(s.quantity) FROM stock s JOIN goods g USING (goods_id)
                             WHERE s.container_id = $2 GROUP BY g.name ORDER BY g.name) goods
    UNION ALL SELECT 'Записано: ' || coalesce(sum(quantity), 0) FROM fix_lines WHERE did = $1 AND container_id = $2
$$ LANGUAGE sql;

CREATE FUNCTION "UC_p_Storage_AcceptPickingAmount"("DocId" int, "UserId" int, "ContainerId" int DEFAULT NULL, "InputQuantity" numeric DEFAULT NULL,
    OUT "@result_buf" int, OUT message text) AS $$
BEGIN
    IF "ContainerId" IS NULL OR "InputQuantity" IS NULL THEN
        "@result_buf" := 0; message := 'Укажите тару и количество'; RETURN;
    END IF;
    INSERT INTO fix_lines (did, container_id, quantity, user_id) VALUES ("DocId", "ContainerId", "InputQuantity", "UserId");
    INSERT INTO doc_events (did, procedure, user_id) VALUES ("DocId", 'AcceptPickingAmount', "UserId");
    "@result_buf" := 1;
END $$ LANGUAGE plpgsql;
-- (end of 911730, 911731)


-- 911710 --------------------------------------------------------------------------------------
-- Decomposition (911710 on its base 911706): what a source container holds goes, line by line,
-- into subdivisions (containers) on storage places. A line without a subdivision waits for a new one.
CREATE TABLE goods_precision (goods_id int PRIMARY KEY REFERENCES goods, decimals int NOT NULL);
INSERT INTO goods_precision VALUES (1, 1), (2, 0), (3, 0);
INSERT INTO containers VALUES (7101, 1, 'K-7101', 'Короб K-7101', 2, NULL), (7102, 1, 'K-7102', 'Короб K-7102', 2, NULL);
CREATE TABLE decomposition_lines (
    id serial PRIMARY KEY, source_container_id int NOT NULL REFERENCES containers,
    container_id int REFERENCES containers, storage_place_id int NOT NULL REFERENCES storage_places,
    quantity numeric NOT NULL, reason_name text, reason_description text, user_id int);

-- What a source container holds that is not in decomposition lines yet.
CREATE FUNCTION decomposition_available(p_source int) RETURNS numeric AS $$
    SELECT coalesce((SELECT sum(quantity) FROM stock WHERE container_id = p_source), 0)
         - coalesce((SELECT sum(quantity) FROM decomposition_lines WHERE source_container_id = p_source), 0)
$$ LANGUAGE sql;

-- The source: a container with something left to decompose; its quantities take the decimals of its goods.
CREATE FUNCTION "Container_SELECT_Source_Validation"(control_value text)
RETURNS TABLE ("SourceContainerId" int, "SourceAvailable" numeric, "Precision1300" int) AS $$
    SELECT c.container_id, decomposition_available(c.container_id), coalesce(max(p.decimals), 0)
    FROM containers c JOIN stock s ON s.container_id = c.container_id LEFT JOIN goods_precision p ON p.goods_id = s.goods_id
    WHERE c.code = $1 GROUP BY c.container_id HAVING decomposition_available(c.container_id) > 0
$$ LANGUAGE sql;

-- The subdivisions: any container but the source.
CREATE FUNCTION "Container_SELECT_Simple_For_Select"("SourceContainerId" int DEFAULT NULL)
RETURNS TABLE ("ValidationMessage" text, "ContainerName" text) AS $$
    SELECT code, name FROM containers WHERE container_id IS DISTINCT FROM $1 ORDER BY code
$$ LANGUAGE sql;

CREATE FUNCTION "Container_SELECT_Copy_Validation"(control_value text, "SourceContainerId" int DEFAULT NULL)
RETURNS TABLE ("ValidationMessage" text, "Container" text, "ContainerName" text, "IsActive" int) AS $$
    SELECT code, code, name, container_type_id FROM containers WHERE code = $1 AND container_id IS DISTINCT FROM $2
$$ LANGUAGE sql;

-- A pass of the destination place form: the reason the next line is made for.
CREATE FUNCTION "BehavModule_Tube_Q_N_Cell_Collection"("SourceContainerId" int, "SourceQuantity" numeric, "Subdivision" text DEFAULT NULL)
RETURNS TABLE ("Decomposition_CREATION_REASON_NAME" text, "Decomposition_REASON_DESCRIPTION" text) AS $$
    SELECT 'Разложение ' || c.code,
           'строка ' || (SELECT count(*) + 1 FROM decomposition_lines WHERE source_container_id = $1)
           || ', осталось ' || $2 || ', в ' || coalesce($3, 'новое подразделение')
    FROM containers c WHERE c.container_id = $1
$$ LANGUAGE sql;

-- The most the next line may take: the rest of the source, and no more than the container still holds.
CREATE FUNCTION "ReuseOperation_SELECT_QUANTITY_BALANCE"("SourceContainerId" int, "SourceQuantity" numeric)
RETURNS numeric AS $$
    SELECT least($2, decomposition_available($1))
$$ LANGUAGE sql;

-- A line of the decomposition document.
CREATE FUNCTION "Decomposition_INSERT_DocumentLine"("SourceContainerId" int, "StoragePlaceId" int, "Quantity" numeric,
    "Subdivision" text DEFAULT NULL, "ReasonName" text DEFAULT NULL, "ReasonDescription" text DEFAULT NULL,
    "UserId" int DEFAULT NULL, OUT result int, OUT message text) AS $$
BEGIN
    IF "Quantity" > decomposition_available("SourceContainerId") THEN
        result := 0; message := 'Количество ' || "Quantity" || ' больше, чем осталось в таре'; RETURN;
    END IF;
    INSERT INTO decomposition_lines (source_container_id, container_id, storage_place_id, quantity, reason_name, reason_description, user_id)
    VALUES ("SourceContainerId", (SELECT container_id FROM containers WHERE code = "Subdivision"), "StoragePlaceId",
            "Quantity", "ReasonName", "ReasonDescription", "UserId");
    result := 1;
    message := 'Строка записана: ' || "Quantity" || ' в ' || coalesce("Subdivision", 'новое подразделение');
END $$ LANGUAGE plpgsql;
-- (end of 911710)
