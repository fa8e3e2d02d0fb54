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
-- (end of 911709, 911714, 911732)


-- 911724, 911734, 911716, 911722 --------------------------------------------------------------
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
-- (end of 911710)
