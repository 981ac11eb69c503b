-- Sample "server" for the examples and tests: two users, object types with a nested object
-- attribute, a collection attribute and overloaded member functions, and a package with
-- procedures and functions with IN, OUT and IN OUT parameters.
INSERT INTO all_users VALUES ('HR', 101, '2024-01-01'), ('SCOTT', 102, '2024-01-01');

INSERT INTO all_objects (owner, object_name, object_type) VALUES
  ('HR', 'ADDRESS_T', 'TYPE'), ('HR', 'PHONE_LIST_T', 'TYPE'), ('HR', 'PERSON_T', 'TYPE'),
  ('HR', 'EMP_PKG', 'PACKAGE'), ('SCOTT', 'DEPT_T', 'TYPE');

INSERT INTO all_types (owner, type_name, typecode) VALUES
  ('HR', 'ADDRESS_T', 'OBJECT'), ('HR', 'PHONE_LIST_T', 'COLLECTION'), ('HR', 'PERSON_T', 'OBJECT'), ('SCOTT', 'DEPT_T', 'OBJECT');
INSERT INTO all_coll_types VALUES ('HR', 'PHONE_LIST_T', 'VARYING ARRAY', NULL, 'VARCHAR2');

INSERT INTO all_type_attrs VALUES
  ('HR', 'ADDRESS_T', 'STREET', NULL, NULL, 'VARCHAR2', 40, NULL, NULL, 1),
  ('HR', 'ADDRESS_T', 'CITY', NULL, NULL, 'VARCHAR2', 30, NULL, NULL, 2),
  ('HR', 'ADDRESS_T', 'ZIP_CODE', NULL, NULL, 'NUMBER', 22, 5, 0, 3),
  ('HR', 'PERSON_T', 'PERSON_ID', NULL, NULL, 'NUMBER', 22, 10, 0, 1),
  ('HR', 'PERSON_T', 'FIRST_NAME', NULL, NULL, 'VARCHAR2', 30, NULL, NULL, 2),
  ('HR', 'PERSON_T', 'BIRTH_DATE', NULL, NULL, 'DATE', 7, NULL, NULL, 3),
  ('HR', 'PERSON_T', 'HOME_ADDRESS', NULL, 'HR', 'ADDRESS_T', NULL, NULL, NULL, 4),
  ('HR', 'PERSON_T', 'PHONES', NULL, 'HR', 'PHONE_LIST_T', NULL, NULL, NULL, 5),
  ('SCOTT', 'DEPT_T', 'DEPTNO', NULL, NULL, 'NUMBER', 22, 2, 0, 1),
  ('SCOTT', 'DEPT_T', 'DNAME', NULL, NULL, 'VARCHAR2', 14, NULL, NULL, 2);

-- Member functions of PERSON_T (FORMAT_NAME is overloaded) and a member procedure.
INSERT INTO all_arguments (owner, object_name, package_name, overload, argument_name, position, data_type, in_out, data_length, data_precision, data_scale, type_owner, type_name) VALUES
  ('HR', 'GET_AGE', 'PERSON_T', NULL, NULL, 0, 'NUMBER', 'OUT', 22, NULL, NULL, NULL, NULL),
  ('HR', 'GET_AGE', 'PERSON_T', NULL, 'SELF', 1, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '1', NULL, 0, 'VARCHAR2', 'OUT', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '1', 'SELF', 1, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '2', NULL, 0, 'VARCHAR2', 'OUT', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '2', 'SELF', 1, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'FORMAT_NAME', 'PERSON_T', '2', 'STYLE', 2, 'NUMBER', 'IN', 22, NULL, NULL, NULL, NULL),
  ('HR', 'MOVE', 'PERSON_T', NULL, 'SELF', 1, 'OBJECT', 'IN/OUT', NULL, NULL, NULL, 'HR', 'PERSON_T'),
  ('HR', 'MOVE', 'PERSON_T', NULL, 'NEW_ADDRESS', 2, 'OBJECT', 'IN', NULL, NULL, NULL, 'HR', 'ADDRESS_T');

-- Package HR.EMP_PKG.
INSERT INTO all_arguments (owner, object_name, package_name, overload, argument_name, position, data_type, in_out, data_length, data_precision, data_scale, type_owner, type_name) VALUES
  ('HR', 'HIRE', 'EMP_PKG', NULL, 'P_NAME', 1, 'VARCHAR2', 'IN', NULL, NULL, NULL, NULL, NULL),
  ('HR', 'HIRE', 'EMP_PKG', NULL, 'P_SALARY', 2, 'NUMBER', 'IN', 22, 8, 2, NULL, NULL),
  ('HR', 'HIRE', 'EMP_PKG', NULL, 'P_ID', 3, 'NUMBER', 'OUT', 22, 10, 0, NULL, NULL),
  ('HR', 'GET_SALARY', 'EMP_PKG', NULL, NULL, 0, 'NUMBER', 'OUT', 22, 8, 2, NULL, NULL),
  ('HR', 'GET_SALARY', 'EMP_PKG', NULL, 'P_ID', 1, 'NUMBER', 'IN', 22, 10, 0, NULL, NULL),
  ('HR', 'RAISE_SALARY', 'EMP_PKG', NULL, 'P_ID', 1, 'NUMBER', 'IN', 22, 10, 0, NULL, NULL),
  ('HR', 'RAISE_SALARY', 'EMP_PKG', NULL, 'P_AMOUNT', 2, 'NUMBER', 'IN/OUT', 22, 8, 2, NULL, NULL),
  ('HR', 'RESET_ALL', 'EMP_PKG', NULL, NULL, 1, NULL, 'IN', NULL, NULL, NULL, NULL, NULL);
